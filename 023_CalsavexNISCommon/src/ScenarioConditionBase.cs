/*
 * Base data for scenario conditions: the object id, flags, a person name and the runtime
 * Active/LastActive pair kept out of XML. GetDescription builds display text. It finds the object,
 * prefixes the name of its nearest CommonSystem ancestor, and appends state or event details
 * chosen by the concrete condition type.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ScenarioConditionBase
    {
        public long AppObjectId { get; set; }
        /// <summary>
        /// Runtime state is excluded from XML, so both flags are false after loading.
        /// </summary>
        [XmlIgnore]
        public virtual bool Active { get; set; }
        [XmlIgnore]
        public bool LastActive { get; set; }
        public bool Open { get; set; }
        public bool Close { get; set; }
        public bool Operation { get; set; }

        public string PersonName { get; set; }

        public ScenarioConditionBase()
        {
        }
        public ScenarioConditionBase(int appObjectId)
        {
            AppObjectId = appObjectId;
        }

        public static string GetDescription(ScenarioConditionBase condition, List<AppObject> appObjects)
        {
            // The result stays "-" when condition is null, appObjects is null, or no object has
            // AppObjectId.
            string objName = "-";
            string conds = "";
            if (condition != null)
            {
                if (appObjects != null)
                {
                    var selectedObj = appObjects.Where(appObj => appObj.Id == condition.AppObjectId).FirstOrDefault();

                    if (selectedObj is CommonSystem)
                    {
                        objName = selectedObj.Name;
                    }
                    else if (selectedObj is SystemElem)
                    {
                        // For a system element, the parent chain is walked through ParentId until
                        // a CommonSystem is reached. Example: element E under group G under system
                        // S gives "(S) E".
                        var parentObj = appObjects.Where(appObj => appObj.Id == (selectedObj as SystemElem).ParentId).FirstOrDefault();

                        if (parentObj != null)
                        {
                            long parentId = ((SystemElem)selectedObj).ParentId;
                            while (!(parentObj is CommonSystem))
                            {
                                if (parentObj is SystemElem)
                                    parentId = ((SystemElem)parentObj).ParentId;
                                parentObj = appObjects.Where(appObj => appObj.Id == parentId).FirstOrDefault();
                                // If the chain breaks before a CommonSystem is found, only the
                                // element's own name is used.
                                if (parentObj == null)
                                {
                                    objName = selectedObj.Name;
                                    break;
                                }
                            }
                            if (parentObj != null)
                            {
                                objName = "(" + parentObj.Name.Trim() + ") " + selectedObj.Name;
                            }
                        }
                        else
                        {
                            objName = selectedObj.Name;
                        }
                    }
                }

                if (condition is ScenarioCondition)
                {
                    // A StateValue of 0 is shown as the "true -> false" transition. Any other
                    // value is shown as "false -> true".
                    objName += ": " + Translation.dictionary.Instance[(condition as ScenarioCondition).AppObjectState.ToString()] + " = " + ((condition as ScenarioCondition).StateValue == 0 ? Translation.dictionary.Instance["true -> false"] : Translation.dictionary.Instance["false -> true"]);

                }
                else if (condition is ScenarioEventCondition)
                {
                    // AppObjectId 0 replaces the object name with the translated "All".
                    if ((condition as ScenarioEventCondition).AppObjectId == 0)
                    {
                        objName = Translation.dictionary.Instance["All"];
                    }
                    // A null DamageType adds no damage suffix. Otherwise its translation follows
                    // the log type description.
                    if ((condition as ScenarioEventCondition).DamageType == null)
                    {
                        conds = string.Empty;
                    }
                    else
                    {
                        conds = ": " + Translation.dictionary.Instance[(condition as ScenarioEventCondition).DamageType];
                    }
                    objName += ": " + Log.GetTypeDescription((condition as ScenarioEventCondition).ActivateLogType) + conds;
                }
            }
            return objName;
        }
    }
}
