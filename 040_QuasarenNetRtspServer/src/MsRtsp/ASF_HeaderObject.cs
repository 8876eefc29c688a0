/*
 * 30-byte ASF object: the base GUID and size, then numOfHeaderObj as 4 BitConverter bytes at
 * offset 24, then the fixed bytes 1 and 2 at offsets 28 and 29.
 */
using System;

namespace Quasaren.Net.RtspServer.MsRtsp
{
    public class ASF_HeaderObject : ASF_Object
    {
        int numOfHeaderObj;

        public override long ObjectSize { get { return 30; } }
        public override byte[] ToBinary()
        {
            var data = base.ToBinary();
            Array.Copy(BitConverter.GetBytes(numOfHeaderObj), 0, data, 24, 4);
            data[28] = 0x01;
            data[29] = 0x02;
            
            return data;
        }
    }
}
