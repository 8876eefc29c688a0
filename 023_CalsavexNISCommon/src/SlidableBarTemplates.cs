/*
 * Holds slidable bar templates through the generic database-backed configuration base, exposing
 * one list under two property names.
 */
using Calsavex.NIS.Common.Essential.EF_XmlToDb;
using System.Collections.Generic;
using System.Windows;

namespace Calsavex.NIS.Common
{
    public class SlidableBarTemplates : ItemsConfigurationFromDataBase<SlidableBarTemplates, SlidableBarTemplate, SlidableBarXml>
    {
        #region PROPERTYS
        private List<SlidableBarTemplate> slidableBarTemplateList;
        
        public List<SlidableBarTemplate> LSlidableBarTemplatesList
        {
            get => slidableBarTemplateList;
            set => slidableBarTemplateList = value;
        }
        /// <summary>
        /// Items is excluded from XML and reads and writes the same field as
        /// LSlidableBarTemplatesList, so the list is serialized only under that name.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override List<SlidableBarTemplate> Items
        {
            get => LSlidableBarTemplatesList;
            set => LSlidableBarTemplatesList = value;
        }
        #endregion

        #region METHOD OVERRIDE
        /// <summary>
        /// Only forwards to the base Save.
        /// </summary>
        public override bool Save(List<SlidableBarTemplate> newItems)
        {
            return base.Save(newItems);
        }
        #endregion


    }
}
