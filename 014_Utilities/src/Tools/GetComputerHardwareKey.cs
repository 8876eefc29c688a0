/*
 * Builds a machine identifier from WMI. It joins the processor ID with the baseboard serial, or
 * with a network adapter GUID when the computer-system record matches a virtual-machine pattern.
 * Each private probe queries one WMI class, and the public get* methods expose them.
 * AsyncGetExample separately enumerates any named WMI class asynchronously, printing each object's
 * Name and polling the static completed flag that Done sets.
 */
namespace Utilities.Tools
{
    using System;
    using System.Management;
    using System.Threading;

    public static class GetComputerHardwareKey
    {
        static bool completed;

        /// <summary>
        /// The parts are joined with no separator, so a CPU ID "A1" and a board serial "B2" give
        /// "A1B2".
        /// </summary>
        public static string getHardwareID()
        {
            string id = "";
            string cpuID = procesorId();
            //if  virtual card or else check board id
            if (!checkExistVirtualCard())
            {
                string boardID = getBaseBoardSerialNumber();
                id=cpuID + boardID;
            }
            else
            {
                string cardID = getVirtualCardSerialNumber();
                id=cpuID + cardID;
            }
            return id;
        }
      

        public static string getProcesorID()
        {
            return procesorId();
        }
        private static string procesorId()
        {
            string cpuInfo = string.Empty;
            using (var managementClass = new ManagementClass("win32_processor"))
            {
                using (var managementObjectCollection = managementClass.GetInstances())
                {
                    foreach (ManagementObject managementObject in managementObjectCollection)
                    {
                        // Only the first processor instance is read, and with none the result is
                        // the empty string.
                        cpuInfo = managementObject.Properties["processorID"].Value.ToString();
                        break;
                    }
                }
            }
            return cpuInfo;

        }


        public static string getBoardID()
        {
            return getBaseBoardSerialNumber();
        }
        private static string getBaseBoardSerialNumber()
        {
            string baseBoardSerialNumber = string.Empty;
            using (var managementClass = new ManagementClass("Win32_BaseBoard"))
            {
                using (var managementObjectCollection = managementClass.GetInstances())
                {
                    foreach (ManagementObject managementObject in managementObjectCollection)
                    {
                        // As with the processor, only the first board instance is read, and with
                        // none the empty string is returned.
                        baseBoardSerialNumber = managementObject.Properties["SerialNumber"].Value.ToString();
                        break;
                    }
                }
            }

            return baseBoardSerialNumber;

        }

        public static bool getExistVirtualCard()
        {
            return checkExistVirtualCard();
        }
        private static bool checkExistVirtualCard()
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_ComputerSystem"))
            {
                using (var items = searcher.Get())
                {
                    
                    foreach (var item in items)
                    {
                        // There are three manufacturer/model patterns, and the manufacturer is
                        // compared in lower case. The first record that matches returns true, and
                        // no match returns false.
                        string manufacturer = item["Manufacturer"].ToString().ToLower();
                        if ((manufacturer == "microsoft corporation" && item["Model"].ToString().ToUpperInvariant().Contains("VIRTUAL"))
                            || manufacturer.Contains("vmware") || item["Model"].ToString() == "VirtualBox")
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        private static string getVirtualCardSerialNumber()
        {

            // The closing Substring drops the first and last characters, so "{X}" becomes "X". If
            // no adapter reports a GUID, Substring on the empty string throws
            // ArgumentOutOfRangeException.
            string serialNumber = string.Empty;
            ManagementObjectSearcher mobj = new ManagementObjectSearcher(new ObjectQuery("SELECT * FROM Win32_NetworkAdapter"));
            foreach (ManagementObject mo in mobj.Get())
            {
                // Every adapter is visited, but only the first non-null GUID is kept.
                if ((mo["GUID"] != null) && serialNumber == "")
                {
                        serialNumber = mo["GUID"].ToString();                 
                     
                }

            }
            //remove curly brackets
            return serialNumber.Substring(1, serialNumber.Length - 2);

        }






       

        /// <summary>
        /// Blocks the caller, checking once a second, until Done has set completed, then returns
        /// true.
        /// </summary>
        public static bool AsyncGetExample(string partToGet)
        {
            ManagementClass zManClass = new ManagementClass(partToGet);
            ManagementOperationObserver zObserver = new ManagementOperationObserver();

            //define event handlers for the desired management event
            zObserver.ObjectReady += new ObjectReadyEventHandler(NewObject);
            zObserver.Completed += new CompletedEventHandler(Done);

            //associate the event handler with the instance enumeration
            zManClass.GetInstances(zObserver);

            //Wait while we let the event handlerss take care of business
            while (!GetComputerHardwareKey.Completed)
            {
                Thread.Sleep(1000);
            }
            return true;
        }


        /// <summary>
        /// Prints the Name property of each object as it arrives.
        /// </summary>
        static void NewObject(object sender, ObjectReadyEventArgs e)
        {
            Console.WriteLine("New result arrived: {0}", e.NewObject["Name"]);
        }

        static void Done(object sender, CompletedEventArgs e)
        {
            Console.WriteLine("async Get completed !");
            completed = true;
        }


        static bool Completed
        {
            get
            {
                return completed;
            }
        }
    }
}
