/*
 * Holds warning and error thresholds for free disk space, one pair for the system disk and one for
 * recording disks. Each getter treats a stored zero as unset, writes its default into the field
 * and returns it, so assigning zero brings the default back on the next read.
 */
namespace Quasaren.Common.NConfigClasses
{
    public class RequiredFreeDiskSpace
    {        
        /// <summary>
        /// Fields start at zero, so defaults apply until a nonzero value is set; negative values
        /// are returned unchanged.
        /// </summary>
        private int systemDiskWarning;
        private int systemDiskError;

        private int recordingsDisksWarning;
        private int recordingsDisksError;

        public int SystemDiskWarning 
        {
            get 
            {
                if (systemDiskWarning == 0)
                    systemDiskWarning = 100;
                return systemDiskWarning; 
            }
            set { systemDiskWarning = value; }                    
        }

        public int SystemDiskError 
        {
            get 
            {
                if (systemDiskError == 0)
                    systemDiskError = 200;

                return systemDiskError; 
            }
            set { systemDiskError = value; }                    
        }

        public int RecordingsDisksWarning 
        {
            get 
            {
                if (recordingsDisksWarning == 0)
                    recordingsDisksWarning = 200;

                return recordingsDisksWarning; 
            }
            set { recordingsDisksWarning = value; }                    
        }

        public int RecordingsDisksError 
        {
            get 
            {
                // A fresh instance returns 500 here.
                if (recordingsDisksError == 0)
                    recordingsDisksError = 500;

                return recordingsDisksError; 
            }
            set { recordingsDisksError = value; }
        }
    }
}
