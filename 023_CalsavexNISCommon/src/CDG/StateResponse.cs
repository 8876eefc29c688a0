/*
 * Decodes a state reply to choose the configuration length used when reading configuration, based
 * on the payload size and a version number built from three payload bytes.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.CDG
{
    public class StateResponse : FrameResponseBase
    {
        /// <summary>
        /// Stays 0 when Data is null.
        /// </summary>
        public int ConfigLen { get; set; }
        /// <summary>
        /// Not assigned in this class; the caller must set it before DecodeData, since its default
        /// of 0 makes versions 15 to 31 throw.
        /// </summary>
        public int SensorsQ { get; set; }
        public int Ver { get; set; }

        public override COMMAND Cmd { get { return COMMAND.STATE; } }

        public StateResponse(byte[] full, List<byte> data) : base(full, data) { this.ConfigLen = 0; this.Ver = 0; }

        public override void DecodeData()
        {
            if (this.Data != null)
            {
                // A 7-byte payload selects the mCDG length, a 14-byte payload is checked by
                // version, and any other size selects the length without Modbus.
                if (this.Data.Count == 7)
                {
                    this.ConfigLen = CDGConfigurationCreator.CONFIG_LEN_mCDG;
                }
                else if (this.Data.Count == 14)
                {
                    // Bytes 10 to 12 are read as decimal digits: 0, 2, 5 gives 25.
                    this.Ver = Data[10] * 100;
                    this.Ver += Data[11] * 10;
                    this.Ver += Data[12];

                    // Versions above 14 use the Modbus length; for 15 to 31, a SensorsQ above 16
                    // or below 16 throws a translated error, so only exactly 16 passes.
                    if (this.Ver > 14)
                    {
                        this.ConfigLen = CDGConfigurationCreator.CONFIG_LEN_W_MODBUS;
                        if (this.Ver < 32)
                        {
                            if (this.SensorsQ > 16)
                                throw new Exception(Translation.dictionary.Instance["DifferentVersion"]);
                            if (this.SensorsQ < 16)
                                throw new Exception(Translation.dictionary.Instance["Wrong central type"]);
                        }
                    }
                    else
                    {
                        this.ConfigLen = CDGConfigurationCreator.CONFIG_LEN_WO_MODBUS;
                        if (this.Ver >= 32)
                        {
                            this.ConfigLen = CDGConfigurationCreator.CONFIG_LEN_W_MODBUS;
                            return;
                        }
                    }
                }
                else
                    this.ConfigLen = CDGConfigurationCreator.CONFIG_LEN_WO_MODBUS;
            }
        }
    }
}
