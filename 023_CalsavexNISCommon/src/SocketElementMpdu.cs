/*
 * Shows an MPDU socket output through OnOffElement, loading its images from the SocketMPDU path
 * and Default folder.
 */
using System;
using System.Xml.Serialization;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SocketElementMpdu : OnOffElement, IImages
    {
        public SocketElementMpdu() : base()
        {
            ImagePath = @"SocketMPDU\";
            ImageFolder = "Default";
        }

        public SocketElementMpdu(Output output)
            : this()
        {
            appObject = output;
        }


    }
}
