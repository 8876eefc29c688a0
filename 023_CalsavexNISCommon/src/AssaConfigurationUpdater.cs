/*
 * Builds the element tree of an Assa server from its controllers and alarm systems. Each
 * controller, door, input, output, alarm system, area and section gets a fresh id from
 * Kernel.GetNewId and a ParentId. That ParentId points at the server (DeviceId) or at the node
 * above it, and every node is appended to NewElements. Parents are always given their id before
 * their children, because the children copy it. Controllers are processed first and are required:
 * if GetControllers returns null, Update fails and adds nothing. Alarm systems are optional, and
 * their absence still gives a result of true.
 */
using Utilities;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    public class AssaConfigurationUpdater : DeviceConfigurationUpdater
    {
        private readonly AssaServer _server;

        public AssaConfigurationUpdater(AssaServer server, List<AppObject> newElements, progressReportDel progressReporter)
            : base(newElements, progressReporter, server.Id)
        {
            _server = server;
        }

        /// <summary>
        /// isActive and message are not read or written here; the result is carried only by the
        /// return value and by NewElements.
        /// </summary>
        public override bool Update(ref bool isActive, ref string message)
        {
            var controllers = _server.GetControllers();
            // No controllers means failure, and NewElements is left untouched.
            if (controllers == null)
            {
                return false;
            }

            var appObjsFromControllers = GetAppObjectsFromControllers(controllers);
            // NewElements is the list the caller passed to the constructor, so the caller sees
            // these additions directly.
            NewElements.AddRange(appObjsFromControllers);

            var alarmSystems = _server.GetAlarmSystems();
            if (alarmSystems != null)
            {
                var appObjsFromSystems = GetAlarmSystemsDescendants(alarmSystems);
                if (appObjsFromSystems != null)
                {
                    NewElements.AddRange(appObjsFromSystems);
                }
            }

            return true;
        }

        private IEnumerable<AppObject> GetAppObjectsFromControllers(IEnumerable<AssaController> controllers)
        {
            var elements = new List<AppObject>();
            foreach (var ctrl in controllers)
            {
                // Any id the controller already had is overwritten. Controllers take their serial
                // number as their name, while doors keep the name they came with.
                ctrl.Id = Kernel.GetNewId();
                ctrl.ParentId = DeviceId;
                ctrl.Name = ctrl.SerialNumber;
                elements.Add(ctrl);

                foreach (var door in ctrl.Doors)
                {
                    door.Id = Kernel.GetNewId();
                    // ctrl.Id must already hold the new value here, or doors would point at the
                    // controller's old id.
                    door.ParentId = ctrl.Id;
                    elements.Add(door);

                    foreach (var input in door.Inputs)
                    {
                        input.Id = Kernel.GetNewId();
                        input.ParentId = door.Id;
                        // The name is the translated word plus the address; for example, if
                        // "Input" translates to itself and Address is 3, the name is "Input 3".
                        input.Name = string.Format("{0} {1}", Translation.dictionary.Instance["Input"], input.Address);
                        elements.Add(input);
                    }

                    foreach (var output in door.Outputs)
                    {
                        output.Id = Kernel.GetNewId();
                        output.ParentId = door.Id;
                        output.Name = string.Format("{0} {1}", Translation.dictionary.Instance["Output"], output.Address);
                        elements.Add(output);
                    }
                }

                // These inputs and outputs belong to the controller itself, so their parent is the
                // controller rather than a door.
                foreach (var input in ctrl.Inputs)
                {
                    input.Id = Kernel.GetNewId();
                    input.ParentId = ctrl.Id;
                    input.Name = string.Format("{0} {1}", Translation.dictionary.Instance["Input"], input.Address);
                    elements.Add(input);
                }

                foreach (var output in ctrl.Outputs)
                {
                    output.Id = Kernel.GetNewId();
                    output.ParentId = ctrl.Id;
                    output.Name = string.Format("{0} {1}", Translation.dictionary.Instance["Output"], output.Address);
                    elements.Add(output);
                }
            }
            return elements;
        }

        private IEnumerable<AppObject> GetAlarmSystemsDescendants(IEnumerable<AssaAlarmSystem> systems)
        {
            var elements = new List<AppObject>();
            // The list order is each system, then each of its areas followed by that area's
            // sections.
            foreach (var system in systems)
            {
                system.Id = Kernel.GetNewId();
                system.ParentId = DeviceId;
                elements.Add(system);

                foreach (var area in system.Areas)
                {
                    area.Id = Kernel.GetNewId();
                    area.ParentId = system.Id;
                    // Areas carry two ids: ParentId in the generated tree, and AlarmSystemId
                    // copied from the system's own SystemId.
                    area.AlarmSystemId = system.SystemId;
                    elements.Add(area);

                    foreach (var section in area.Sections)
                    {
                        section.Id = Kernel.GetNewId();
                        section.ParentId = area.Id;
                        // Sections carry the area's AreaId and the system's SystemId in addition
                        // to the tree ParentId.
                        section.AreaId = area.AreaId;
                        section.AlarmSystemId = system.SystemId;
                        elements.Add(section);
                    }
                }
            }
            return elements;
        }
    }
}
