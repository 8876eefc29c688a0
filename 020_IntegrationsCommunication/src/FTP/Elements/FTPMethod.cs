/*
 * Names the operation an FTP data object performs or reports.
 */
namespace IntegrationsCommunication.FTP.Elements
{
    public enum FTPMethod
    {
        GetList,
        GetListDetails,
        Download,
        Upload,
        Rename,
        Delete,
        GetDateTime
    }
}
