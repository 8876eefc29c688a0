/*
 * Requests one zone's state through a remote procedure call and reads the reply into State,
 * AudioInputID and AudioInputPrioryty. MessageData adds a UINT32 tag and the zone id to the base
 * request bytes. DecodeResponseFrame checks that the base-decoded reply is a procedure call
 * response echoing those bytes, then slices out three four-byte values.
 */
using NorroTor.Enums;
using NorroTor.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorroTor.Messages
{
    public class ZoneState : RemoteProcedureCallBase, IAmbientStateElem
    {
        protected override string ProcedureName { get { return "GetZoneState"; } }
        public UInt32 State { get; set; }
        public UInt32 Id { get; set; }
        public UInt32 AudioInputID { get; set; }
        public UInt32 AudioInputPrioryty { get; set; }


        protected override byte[] MessageData
        {
            get
            {
                // The list is rebuilt on every access, so each MessageData read in the decoder
                // builds a fresh array.
                List<byte> data = new List<byte>();
                data.AddRange(base.MessageData);
                data.Add((byte)DataType.UINT32);
                data.AddRange(Tools.ConverterUIntToBytes(Id));
                return data.ToArray();
            }
        }


        public ZoneState(System.UInt32 id)
        {
            Id = id;
        }

        public override bool DecodeResponseFrame(byte[] responseData)      
        {
            List<byte> data = base.DecodeResponseFrameBase(responseData);

            // The decode fails on a null base result or if byte 1 is not ProcedureCallResponse
            // (21).
            if (data != null && data[1] == (byte)FuctionCode.ProcedureCallResponse)
            {
                // The reply must be longer than the request bytes it echoes.
                if (MessageData.Length >= data.Count) return false;
                for (int i = 0; i < MessageData.Length; i++)
                {
                    // Bytes 0–18 must match, except byte 1 (the function code) and byte 5. Byte 19
                    // is never compared. From byte 20 on, the reply sits five bytes later.
                    if ((i < 19))
                    {
                        if (i == 1 || i==5) continue;
                        if (MessageData[i] != data[i]) return false;
                    }
                    else if (i >= 20)
                    {
                        if (MessageData[i] != data[i + 5]) return false;
                    }
                }
                for (int i = MessageData.Length - 4; i < MessageData.Length; i++)
                {
                    if (data[i] != 0) return false;
                }

                int k = 0;

                byte[] bytes = new byte[4];
                // With request length L, State comes from bytes L+6 to L+9, AudioInputID from L+11
                // to L+14 and priority from L+16 to L+19. For example, L=25 gives 31–34 for State.
                for (int i = MessageData.Length + 6; i < bytes.Length + MessageData.Length + 6; i++, k++)
                {
                    bytes[k] = data[i];
                }
                State = Tools.ConverterBytesToUInt(bytes);

                k = 0;
                for (int i = MessageData.Length + 11; i < bytes.Length + MessageData.Length + 11; i++, k++)
                {
                    bytes[k] = data[i];
                }
                AudioInputID = Tools.ConverterBytesToUInt(bytes);

                k = 0;
                for (int i = MessageData.Length + 16; i < bytes.Length + MessageData.Length + 16; i++, k++)
                {
                    bytes[k] = data[i];
                }
                AudioInputPrioryty = Tools.ConverterBytesToUInt(bytes);




                return true;
            }
            return false;
        }

    }
}
