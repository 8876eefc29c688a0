/*
 * Base wrapper for list rows of Kantech elements. It reads an id, a nullable object type and a
 * description by column name, and the controller, door, input and relay list items derive from it.
 */
using Kantech.SmartLinkSDK;
using System;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.ElementList
{
    public class ElementListRestItem:BaseRestItem
    {
        public ElementListRestItem(SmartLinkDataRow r) : base(r)
        {
        }
        /// <summary>
        /// Prefers PKDATA and falls back to ID; the cast throws when both are null.
        /// </summary>
        public int Id
        {
	        get 
	        {
                int id = 0;
                int? datapk = GetIntValue(GetStringValue("PKDATA"));
                int? dataId = GetIntValue(GetStringValue("ID"));
                if (datapk != null)
                { id = (int)datapk; } 
                
                else
                { id = (int)dataId; }

                return id;
            }
        }
        /// <summary>
        /// Nullable, unlike ObjectType on the card items, so a missing or non-numeric OBJECT value
        /// comes back as whatever GetIntValue returns.
        /// </summary>
        public int? Object
        {
            get
            {
                    string val = GetStringValue("OBJECT");
                    return GetIntValue(val);
            }            
        }

        public string Description
        {
            get
            {
                    return GetStringValue("DESCRIPTION");
            }            
        }
        



    }
}
