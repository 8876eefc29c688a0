/*
 * Reads a stored controller configuration from disk and decodes it into a CDGConfigCentralElement.
 * OpenFile loads the whole file into memory. GetConfiguration takes the command byte at offset 4,
 * lets CDGFrameArrayBuilder check and unwrap the frame, and passes the payload, that command and
 * AvailableSensors to CDGConfigurationCreator. Decoding problems come back as a translated message
 * in the ref error string with a null result, while exceptions from opening or reading the file
 * reach the caller.
 */
using Calsavex.NIS.Common.Listec;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Calsavex.NIS.Common.CDG
{
    public class CDGConfigFileManager
    {
        private FileStream fs;
        public string FilePath { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public CDGConfigFileManager(string file)
        {
            FilePath = file;
        }

        /// <summary>
        /// Open File
        /// </summary>
        private int OpenFile(ref byte[] array)
        {
            try
            {
                // OpenOrCreate turns a missing path into an empty file, which GetConfiguration
                // then reports as an error because the data is empty.
                fs = new FileStream(FilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                if (fs != null)
                {
                    array = new byte[fs.Length];
                    // Returns the byte count that Read reported, and the stream is closed before
                    // returning.
                    int length = fs.Read(array, 0, (int)fs.Length);
                    fs.Close();
                    return length;
                }
            }
            catch(Exception ex) 
            {
                throw ex;
            }
            return -1;
        }

        public CDGConfigCentralElement GetConfiguration(ref string error)
        {
            error = "";
            CDGConfigCentralElement ret_val = null;
            List<byte> packetFull = new System.Collections.Generic.List<byte>();
            byte[] data = null;
            int main_status = OpenFile(ref data);
            if (main_status != -1)
            {
                if (data == null || data.Length == 0)
                {
                    error = Translation.dictionary.Instance["Error"];
                    return ret_val;
                }
                else
                {
                    COMMAND cmd = COMMAND.NONE;
                    // A file shorter than five bytes makes ElementAt throw here.
                    cmd = (COMMAND)data.ElementAt<byte>(4);
                    // Null is passed where a live exchange passes the sent request. Code 0 means
                    // success, 3 adds the data error text, 1 adds the CRC error text, and any
                    // other code leaves only the generic message.
                    main_status = CDGFrameArrayBuilder.GetFrameFromRawDataWithoutCMD(data, ref packetFull, null);
                    if (main_status != 0)
                    {
                        error = Translation.dictionary.Instance["Error"];
                        if (main_status == 3)
                        {
                            error = error + " " + Translation.dictionary.Instance["DataError"];
                        }
                        else if (main_status == 1)
                        {
                            error = error + " " + Translation.dictionary.Instance["CRCDataError"];
                        }
                        return ret_val;
                    }
                    // AvailableSensors must be set before this call, because its value goes
                    // straight to the creator.
                    ret_val = CDGConfigurationCreator.GetConfiguration(packetFull, cmd, AvailableSensors, ref error);
                }
            }
            else
            {
                error = Translation.dictionary.Instance["Error"];
            }
            return ret_val;
        }

        public int AvailableSensors { get; set; }
    }
}
