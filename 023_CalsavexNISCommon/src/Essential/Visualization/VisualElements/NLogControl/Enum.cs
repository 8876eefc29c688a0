/*
 * Defines log export formats and log search fields, with SearchingType adding uppercase aliases.
 */
using System;

namespace Calsavex.NIS.Common.Essential.Visualization.VisualElements.NLogControl
{
    public enum ExportType : int
    {
        PDF,
        CSV
    }

    public enum SearchingType : int
    {
        Person,
        DevicePath,
        LogType,
        Priority,
        DeviceId,
        DateTime,
        Category,
        /// <summary>
        /// CATEGORY is Category 6, DATE_PATH is DevicePath 1, LOG_TYPE is LogType 2 and PERSONS is
        /// Person 0.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] CATEGORY = Category,
        [System.Xml.Serialization.XmlIgnore] DATE_PATH = DevicePath,
        [System.Xml.Serialization.XmlIgnore] LOG_TYPE = LogType,
        [System.Xml.Serialization.XmlIgnore] PERSONS = Person
    }
}
