/*
 * Shows a switchable output as an on/off element. This class adds only its image folder,
 * Socket\Default, and a constructor that binds an Output. Drawing and switching behaviour come
 * from OnOffElement.
 */
using System;
using System.Xml.Serialization;

using DorsaTor.Essential;
using Utilities.Communication;

using Calsavex.NIS.Common.ClientSide;

using System.Windows.Controls;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SocketElement : OnOffElement, IImages
    {
        public SocketElement()
        {
            ImagePath = @"Socket\";
            ImageFolder = "Default";
        }


        public SocketElement(Output output)
            : this()
        {
            appObject = output;
        }
    }
}
