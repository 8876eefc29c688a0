/*
 * A named tour with parallel preset name and speed lists and a time value.
 */
using System.Windows.Forms;


using System.Collections.Generic;

using Quasaren.Forms.NBase_GUI;





using Newtonsoft.Json;

public class Tour
    {
        public List<string> presetNames = new List<string>();
        public List<string> presetSpeeds = new List<string>();
        public int time = 0;
        public string Name = "";        
        public string Id = "";

        public Tour()  {   }

        /// <summary>
        /// Subtracts one from the numeric Id, so "3" gives "2". int.Parse throws on a non-numeric
        /// Id, including the default empty string.
        /// </summary>
        public string IdToSend { get { return (int.Parse(Id) - 1).ToString(); } }



        public override string ToString() { return Name; }
    }
