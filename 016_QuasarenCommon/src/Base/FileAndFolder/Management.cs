/*
 * Shares a local folder over the network as a disk share, through the Create method of the WMI
 * Win32_Share class. The outcome is checked through the ReturnValue field WMI gives back. A
 * nonzero code is turned into an exception, and that exception, like any failure thrown by WMI
 * itself, is caught and shown in a message box. Callers therefore get no return value or exception
 * to tell success from failure.
 */
using System;
using System.Management;
using System.Windows.Forms;

namespace Quasaren.Common.Base.FileAndFolder
{
    public static class Management
    {
        public static void ShareFolder(string FolderPath, string ShareName, string Description)
        {
            try
            {
                // Create ManagementClass object
                ManagementClass managementClass = new ManagementClass("Win32_Share");
                // Create ManagementBaseObjects for in and out parameters
                ManagementBaseObject inParams = managementClass.GetMethodParameters("Create");
                ManagementBaseObject outParams;
                // Set the input parameters
                inParams["Description"] = Description;
                inParams["Name"] = ShareName;
                // Trailing backslashes are trimmed before the path is passed; for example,
                // "D:\Data\" becomes "D:\Data".
                inParams["Path"] = FolderPath.TrimEnd(new char[] { '\\' });
                inParams["Type"] = 0x0; // Disk Drive

                outParams = managementClass.InvokeMethod("Create", inParams, null);

                // ReturnValue comes back boxed as uint. Zero means the share was created, and
                // every other value selects a message to throw.
                uint returnValue = (uint)outParams.Properties["ReturnValue"].Value;
                switch (returnValue)
                {
                    case 0:
                        break;
                    case 2:
                        throw new Exception("Access Denied");
                    case 8:
                        throw new Exception("Unknown Failure");
                    case 9:
                        throw new Exception("Invalid Name");
                    case 10:
                        throw new Exception("Invalid Level");
                    case 21:
                        throw new Exception("Invalid Parameter");
                    case 22:
                        throw new Exception("Duplicate Share");
                    case 23:
                        throw new Exception("Redirected Path");
                    case 24:
                        throw new Exception("Unknown Device or Directory");
                    case 25:
                        throw new Exception("Net Name Not Found");
                    default:
                        throw new Exception("Folder cannot be shared.");
                }
            }
            catch (Exception e)
            {
                // The exception from the switch or from WMI ends here, so ShareFolder returns
                // normally after the message box closes.
                MessageBox.Show(e.Message, "error!");
            }
        }
    }
}
