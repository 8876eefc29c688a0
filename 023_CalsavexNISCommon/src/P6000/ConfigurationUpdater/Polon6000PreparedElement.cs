/*
 * Holds a serializable record for one prepared device change, together with the static matching
 * rules the configuration updater uses to pair stored objects with new ones. Each single-object
 * lookup filters a list with LINQ and returns the first hit or null, so when several candidates
 * fit, list order decides. Most matchers compare type-specific numbers together with
 * RegisterAddress and SlaveUnitId, read through IPolon6000Element. Some also require a given
 * ParentId; GetCorrespondentZone and GetCorrespondingPolon6000Element do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.P6000.ConfigurationUpdater
{
    /// <summary>
    /// A plain data holder: two device objects, the action to apply and a modified flag, with no
    /// logic of its own.
    /// </summary>
    [Serializable]
    public class Polon6000PreparedElement
    {
        public AppObject DeviceElement { get; set; }
        public AppObject SecondDeviceElement { get; set; }
        public Polon6000DeviceAction ActionForElement { get; set; }
        public bool ElementModified { get; set; }

        public Polon6000PreparedElement()
        {
        }
    }

    /// <summary>
    /// Matching and filtering rules shared by P6000ConfigurationUpdater. None of them changes the
    /// lists it is given; each returns either a new list or a single element.
    /// </summary>
    static class P6000ConfigurationUpdater_AppObjectConnector
    {
        /// <summary>
        /// Stored as a delegate and used by GetNewLinearElements. A candidate must be a
        /// Polon6000LinearElement of exactly the same runtime type as oldElement, so a subclass
        /// does not match its base. It must also sit under the given parent Id and have equal
        /// LoopNb, Nb, RegisterAddress and SlaveUnitId.
        /// </summary>
        static Func<AppObject, Polon6000LinearElement, long, bool> MatchingLinearElementCondition = (ob, oldElement, Id) =>
        {
            var obj = ob as Polon6000LinearElement;
            if (obj != null && obj.ParentId == Id && ob.GetType() == oldElement.GetType() && obj.LoopNb == oldElement.LoopNb && obj.Nb == oldElement.Nb &&
                obj.RegisterAddress == oldElement.RegisterAddress && obj.SlaveUnitId == oldElement.SlaveUnitId)
            {
                return true;
            }
            return false;
        };

        /// <summary>
        /// Returns every SystemElem in CurList whose ParentId is the target's Id; the caller only
        /// tests whether the result is empty.
        /// </summary>
        internal static List<AppObject> ContainsOldConfiguration(List<AppObject> CurList, AppObject PolonToConfigure)
        {
            var foundSystemElems = CurList.Where(appOb =>
            {
                return appOb is SystemElem && ((SystemElem)appOb).ParentId == PolonToConfigure.Id;
            }).ToList();

            return foundSystemElems;
        }

        /// <summary>
        /// Returns the first Polon6000 in the list, or null when there is none.
        /// </summary>
        internal static Polon6000 GetCentrals(List<AppObject> AppObjectList)
        {
            return AppObjectList.OfType<Polon6000>().FirstOrDefault();
        }

        /// <summary>
        /// Matches on IP and Port only; the register and slave checks are left to the caller.
        /// </summary>
        public static Polon6000 GetCorrespondingCentral(List<AppObject> oldObjectsList, Polon6000 newCentral)
        {
            var currentCentral = oldObjectsList.OfType<Polon6000>().Where(x => x.IP == newCentral.IP && x.Port == newCentral.Port).FirstOrDefault();
            return currentCentral;
        }

        /// <summary>
        /// A new slave matches when it sits directly under the target and has the same SlaveUnitId.
        /// </summary>
        internal static AppObject GetSlave(List<Slave6000> newSlavesList, Slave6000 slave, AppObject polonToConfigure)
        {
            return newSlavesList.Where(nslave => nslave.ParentId == polonToConfigure.Id && nslave.SlaveUnitId == slave.SlaveUnitId).FirstOrDefault();
        }

        /// <summary>
        /// OfType&lt;AppObject&gt; also skips null entries. Returns fire detectors parented to
        /// parentZone whose ZoneNb differs from the zone's Nb.
        /// </summary>
        internal static List<AppObject> GetInproperObjects(List<AppObject> oldListAppObjects, Polon6000Zone parentZone)
        {
            return oldListAppObjects.OfType<AppObject>().Where(x => x is Polon6000FireDetector && ((Polon6000FireDetector)x).ParentId == parentZone.Id && ((Polon6000FireDetector)x).ZoneNb != parentZone.Nb).ToList();
        }

        /// <summary>
        /// Returns every object of type T, whatever its parent.
        /// </summary>
        internal static List<T> GetObjects<T>(List<AppObject> oldListAppObjects) where T : SystemElem
        {
            return oldListAppObjects.OfType<T>().ToList();
        }
        /// <summary>
        /// Returns objects of type T with exactly the given ParentId; grandchildren are not
        /// included.
        /// </summary>
        internal static List<T> GetObjects<T>(List<AppObject> oldListAppObjects, long parentId) where T : SystemElem
        {
            return oldListAppObjects.OfType<T>().Where(x => x.ParentId == parentId).ToList();
        }

        /// <summary>
        /// Applies MatchingLinearElementCondition to each candidate, with parentId as the required
        /// parent.
        /// </summary>
        public static AppObject GetNewLinearElements(List<AppObject> newListAppObjects, Polon6000LinearElement oldPolonElement, long parentId)
        {
            var newLinear = newListAppObjects.Where(linear => MatchingLinearElementCondition(linear, oldPolonElement, parentId)).FirstOrDefault();
            return newLinear;
        }

        /// <summary>
        /// Returns the direct SystemElem children of linearElement. The argument must be a
        /// SystemElem, because its Id is read through a cast.
        /// </summary>
        public static List<AppObject> GetChildrenElements(List<AppObject> listAppObjects, AppObject linearElement)
        {
            var foundSystemElems = listAppObjects.Where(appOb =>
            {
                return appOb is SystemElem && ((SystemElem)appOb).ParentId == ((SystemElem)linearElement).Id;
            }).ToList();

            return foundSystemElems;
        }

        /// <summary>
        /// Zones are paired by Nb, RegisterAddress and SlaveUnitId with no parent check, so a zone
        /// with the same keys under another central in the list would also match.
        /// </summary>
        internal static AppObject GetCorrespondentZone(List<AppObject> objectsList, Polon6000Zone zone)
        {
            return objectsList.Where(nzone => nzone is Polon6000Zone && ((nzone as Polon6000Zone).Nb == zone.Nb && (nzone as Polon6000Zone).RegisterAddress == zone.RegisterAddress && (nzone as Polon6000Zone).SlaveUnitId == zone.SlaveUnitId)).FirstOrDefault() as AppObject;
        }

        /// <summary>
        /// Generic so it can search either a full AppObject list or a list of simple linear
        /// elements. Pairs by exact runtime type, LoopNb, Nb, RegisterAddress and SlaveUnitId.
        /// ZoneNb and parent are not compared, which lets the updater spot an element that moved to
        /// another zone by comparing ZoneNb afterwards.
        /// </summary>
        internal static AppObject GetCorrespondingPolon6000Element<T>(List<T> newListAppObjects, Polon6000SimpleLinearElement ZoneChild) where T : AppObject
        {
            var foundNewElement = newListAppObjects.Where(appOb =>
                   appOb is Polon6000SimpleLinearElement &&
                   appOb is Torlaren.Integrations.Polon.P6000.IPolon6000Element &&
                    appOb.GetType() == ZoneChild.GetType() &&
                   (appOb as Polon6000SimpleLinearElement).LoopNb == ZoneChild.LoopNb &&
                   (appOb as Polon6000SimpleLinearElement).Nb == ZoneChild.Nb &&
                   (appOb as Torlaren.Integrations.Polon.P6000.IPolon6000Element).RegisterAddress == ZoneChild.RegisterAddress &&
                   (appOb as Torlaren.Integrations.Polon.P6000.IPolon6000Element).SlaveUnitId == ZoneChild.SlaveUnitId
                   ).FirstOrDefault();

            return foundNewElement;
        }

        /// <summary>
        /// Requires the parent to be the target, the same runtime type, and equal Nb,
        /// RegisterAddress and SlaveUnitId.
        /// </summary>
        internal static Polon6000CentralModule GetCorrespondingCentralModule(List<AppObject> newObjectsList, Polon6000CentralModule module, AppObject polonToConfigure)
        {
            var foundNewModule = newObjectsList.Where(mod =>
            {
                return mod is Polon6000CentralModule &&
                    (mod as Polon6000CentralModule).ParentId == polonToConfigure.Id &&
                    mod.GetType() == module.GetType() &&
                    (mod as Polon6000CentralModule).Nb == module.Nb &&
                    (mod as Torlaren.Integrations.Polon.P6000.IPolon6000Element).RegisterAddress == module.RegisterAddress &&
                    (mod as Torlaren.Integrations.Polon.P6000.IPolon6000Element).SlaveUnitId == module.SlaveUnitId;
            }).FirstOrDefault() as Polon6000CentralModule;

            return foundNewModule;

        }

        /// <summary>
        /// ChildrenLinear must be a Polon6000Output, since its OutNb is read through an as-cast.
        /// The candidate must sit under newLinear6000 with the same OutNb, RegisterAddress and
        /// SlaveUnitId.
        /// </summary>
        internal static AppObject GetCorrespondingOutputs(List<AppObject> newListAppObjects, AppObject newLinear6000, SystemElem ChildrenLinear)
        {
            var foundNewOutput = newListAppObjects.Where(inputOutput =>
            {
                return inputOutput is Polon6000Output &&
                    (inputOutput as Polon6000Output).OutNb == (ChildrenLinear as Polon6000Output).OutNb &&
                    (inputOutput as Polon6000Output).ParentId == ((SystemElem)newLinear6000).Id &&
                    (inputOutput as Torlaren.Integrations.Polon.P6000.IPolon6000Element).RegisterAddress == (ChildrenLinear as Torlaren.Integrations.Polon.P6000.IPolon6000Element).RegisterAddress &&
                    (inputOutput as Torlaren.Integrations.Polon.P6000.IPolon6000Element).SlaveUnitId == (ChildrenLinear as Torlaren.Integrations.Polon.P6000.IPolon6000Element).SlaveUnitId;
            }).FirstOrDefault();

            return foundNewOutput;
        }

        /// <summary>
        /// Same scheme for lines, keyed by LoopNb; ChildrenLinear must be a Polon6000Line.
        /// </summary>
        internal static AppObject GetCorrespondingLines(List<AppObject> newListAppObjects, AppObject newLinear6000, SystemElem ChildrenLinear)
        {
            var foundNewLine = newListAppObjects.Where(inputOutput =>
            {
                return inputOutput is Polon6000Line &&
                    (inputOutput as Polon6000Line).LoopNb == (ChildrenLinear as Polon6000Line).LoopNb &&
                    (inputOutput as Polon6000Line).ParentId == ((SystemElem)newLinear6000).Id &&
                    (inputOutput as Torlaren.Integrations.Polon.P6000.IPolon6000Element).RegisterAddress == (ChildrenLinear as Torlaren.Integrations.Polon.P6000.IPolon6000Element).RegisterAddress &&
                    (inputOutput as Torlaren.Integrations.Polon.P6000.IPolon6000Element).SlaveUnitId == (ChildrenLinear as Torlaren.Integrations.Polon.P6000.IPolon6000Element).SlaveUnitId;
            }).FirstOrDefault();

            return foundNewLine;
        }
        /// <summary>
        /// Inputs need equal InpNb and ZoneNb under newLinear6000; ChildrenLinear must be a
        /// Polon6000Input.
        /// </summary>
        internal static AppObject GetCorrespondingInputs(List<AppObject> newListAppObjects, AppObject newLinear6000, SystemElem ChildrenLinear)
        {
            var foundNewInput = newListAppObjects.Where(inputOutput =>
            {
                return inputOutput is Polon6000Input &&
                    (inputOutput as Polon6000Input).ParentId == ((SystemElem)newLinear6000).Id &&
                    (inputOutput as Polon6000Input).InpNb == (ChildrenLinear as Polon6000Input).InpNb &&
                    (inputOutput as Polon6000Input).ZoneNb == (ChildrenLinear as Polon6000Input).ZoneNb &&
                    (inputOutput as Torlaren.Integrations.Polon.P6000.IPolon6000Element).RegisterAddress == (ChildrenLinear as Torlaren.Integrations.Polon.P6000.IPolon6000Element).RegisterAddress &&
                    (inputOutput as Torlaren.Integrations.Polon.P6000.IPolon6000Element).SlaveUnitId == (ChildrenLinear as Torlaren.Integrations.Polon.P6000.IPolon6000Element).SlaveUnitId;
            }).FirstOrDefault();

            return foundNewInput;
        }

        /// <summary>
        /// Matches control inputs directly under the target with equal LoopNb, InpNb, ZoneNb,
        /// RegisterAddress and SlaveUnitId.
        /// </summary>
        internal static AppObject GetCorrespondingControlInputs(List<AppObject> newObjectsList, Polon6000InputControl controlInputs, AppObject polonToConfigure)
        {
            var foundNewInput = newObjectsList.Where(input =>
            {
                return input is Polon6000InputControl &&
                    (input as Polon6000InputControl).ParentId == polonToConfigure.Id &&
                    (input as Polon6000InputControl).LoopNb == controlInputs.LoopNb &&
                    (input as Polon6000InputControl).InpNb == controlInputs.InpNb &&
                    (input as Polon6000InputControl).ZoneNb == controlInputs.ZoneNb &&
                    (input as Torlaren.Integrations.Polon.P6000.IPolon6000Element).RegisterAddress == controlInputs.RegisterAddress &&
                    (input as Torlaren.Integrations.Polon.P6000.IPolon6000Element).SlaveUnitId == controlInputs.SlaveUnitId;
            }).FirstOrDefault();
            return foundNewInput;
        }
        /// <summary>
        /// Matches outputs directly under the target with equal LoopNb, OutNb, RegisterAddress and
        /// SlaveUnitId, and returns null when none fits.
        /// </summary>
        internal static Polon6000Output GetCorrespondingCentralOutputs(List<AppObject> newObjectsList, Polon6000Output centralOutput, AppObject polonToConfigure)
        {
            var foundNewOutput = newObjectsList.Where(output =>
            {
                return output is Polon6000Output &&
                    (output as Polon6000Output).ParentId == polonToConfigure.Id &&
                    (output as Polon6000Output).LoopNb == centralOutput.LoopNb &&
                    (output as Polon6000Output).OutNb == centralOutput.OutNb &&
                    (output as Torlaren.Integrations.Polon.P6000.IPolon6000Element).RegisterAddress == centralOutput.RegisterAddress &&
                    (output as Torlaren.Integrations.Polon.P6000.IPolon6000Element).SlaveUnitId == centralOutput.SlaveUnitId;
            }).FirstOrDefault();
            return foundNewOutput as Polon6000Output;
        }
    }



}
