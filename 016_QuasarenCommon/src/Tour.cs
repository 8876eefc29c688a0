using System.Windows.Forms;

using Quasaren.Exceptions;
using Quasaren.Tools;
using Quasaren.DrawingCommon;
using Quasaren.DashBoardComponents;
using Quasaren.CommonInterfaces;

using Garb;
using Garb.Props;
using System.Collections.Generic;

using Quasaren.Forms.NBase_GUI;



using Quasaren.Image.OverlayComponents;


using Strings = Quasaren.Language.Text.PasswordsText;
using Quasaren.Image;
using Common.Repeater;
using Common.Network.Camera;
using Quasaren.Language;
using Newtonsoft.Json;
using Quasaren.Layout.CommonLayout;
using Quasaren.CalviMex.CommonInterfaces;

public class Tour
    {
        public List<string> presetNames = new List<string>();
        public List<string> presetSpeeds = new List<string>();
        public int time = 0;
        public string Name = "";        
        public string Id = "";

        public Tour()  {   }

        /// <summary>
        /// Id is shifted down by one before sending. For example, "3" becomes "2". int.Parse throws
        /// if Id is empty, as it is by default, or is not a number.
        /// </summary>
        public string IdToSend { get { return (int.Parse(Id) - 1).ToString(); } }



        public override string ToString() { return Name; }
    }
