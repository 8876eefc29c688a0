/*
 * Gives fixed capacity limits for the DSC panel models: how many partitions, detectors and command
 * outputs each type allows. Separate constants for the Neo range take no panel type.
 */
namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Max Partition available for dsc central
    /// </summary>
    public static class DSCCentralInfo
    {
        /// <summary>
        /// PC1864 and PC4020A both allow 8 partitions; any unlisted panel type gets 0.
        /// </summary>
        public static int maxNumberPartition(DSCCentralType CentralType)
        {
            switch(CentralType)
            {
                case DSCCentralType.PC1616:
                    return 2;
                case DSCCentralType.PC1832:
                    return 4;
                case DSCCentralType.PC1864:
                    return 8;
                case DSCCentralType.PC4020A:
                    return 8;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Max detector available for dsc central
        /// </summary>
        public static int maxNumberDetector(DSCCentralType CentralType)
        {
            // Capacity doubles from one listed model to the next, from 16 up to 128; unlisted
            // types get 0.
            switch (CentralType)
            {
                case DSCCentralType.PC1616:
                    return 16;
                case DSCCentralType.PC1832:
                    return 32;
                case DSCCentralType.PC1864:
                    return 64;
                case DSCCentralType.PC4020A:
                    return 128;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Max command output available for dsc central
        /// </summary>
        public static int maxNumberCommandOutput(DSCCentralType CentralType)
        {
            // Unlike the two methods above, this one never returns 0: PC4020A gets 8, and every
            // other value, listed or not, gets 4.
            if (CentralType == DSCCentralType.PC4020A)
                return 8;
            return 4;
        }

        public static int maxDscNeoNumberCommandOutput()
        {
            return 164;
        }

        public static int maxDscNeoNumberPartition()
        {
            return 8;
        }
    }
}
