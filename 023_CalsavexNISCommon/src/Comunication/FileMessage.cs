/*
 * Status of reading a file in parts, from part 0 to overFlow 3, with XmlIgnore aliases. FileType
 * below names system, report and backup files as 0 to 2.
 */
namespace Calsavex.NIS.Common.Comunication
{
    /// <summary>
    /// File read result states.
    /// </summary>
    public enum FileTransferStatus
    {
        part,
        complete,
        notExists,
        overFlow,
        [System.Xml.Serialization.XmlIgnore] Ok = part,
        [System.Xml.Serialization.XmlIgnore] filePartReady = part,
        [System.Xml.Serialization.XmlIgnore] Last = complete,
        [System.Xml.Serialization.XmlIgnore] finishedFile = complete,
        [System.Xml.Serialization.XmlIgnore] failedFile = notExists
    }

    public enum FileType
    {
        System = 0,
        Report = 1,
        Backup = 2,
    }


}
