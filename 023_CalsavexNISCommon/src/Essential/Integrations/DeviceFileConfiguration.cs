/*
 * Abstract base for loading a device configuration from one or more files and merging it into a
 * list of application objects. Subclasses supply the file parsing and the update step, which
 * receives the object list, a selected object and a progress reporter. The base class holds the
 * shared state: the load flag, the selected element, the working object list, error details and
 * the list of newly created objects. Two protected helpers let subclasses collect a subtree of
 * elements and then drop those entries from AppObjects, keeping any whose Id appears in
 * NewElements.
 */
using Seldelor.Utilities;
using Logs;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.Essential;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.Essential.Integrations
{
    public abstract class DeviceFileConfiguration
    {
        public abstract bool LoadConfigurationFromFile(params string[] filename);
        public abstract bool updateConfiguration(List<AppObject> appObjectsList, AppObject selectedObject, progressTextPercentReportDel progressReporter);
        public bool FilesLoadedOk { get; protected set; }

        public AppObject SelectedElement { get; set; }

        public List<AppObject> AppObjects { get; set; }

        public Exception Error {get;set;}

        /// <summary>
        /// Depth-first walk that returns every descendant of id, not just direct children; only
        /// SystemElem entries are matched by ParentId. Example: B has ParentId 1 and C has ParentId
        /// B.Id, so id 1 gives [B, C], with each child followed by its own subtree.
        /// </summary>
        protected List<AppObject> GetAllChildren(List<AppObject> appObjects,Int64 id)
        {
            List<AppObject> result = new List<AppObject>();
            foreach (var obj in appObjects.Where(x => x is SystemElem && ((SystemElem)x).ParentId==id).ToList())
            {
                result.Add(obj);
                result.AddRange(GetAllChildren(appObjects, obj.Id));
            }
            return result;
        }

        /// <summary>
        /// Removes each listed object from AppObjects by Id, skipping any whose Id is in
        /// NewElements; null entries in AppObjects are passed over by the null check.
        /// </summary>
        protected void RemoveElements(List<AppObject> list)
        {
            foreach (var Obj in list)
            {
                if (!NewElements.Any(x => x.Id == Obj.Id))
                {
                    AppObjects.RemoveAll(x => x!=null && x.Id == Obj.Id);
                }
            }
        }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// Созданные новые объекты
        /// </summary>
        public List<AppObject> NewElements = new List<AppObject>();
    }
}
