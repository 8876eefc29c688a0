/*
 * Plain data holders describing a module with an id, type, name and module number, together with
 * lists of numbered inputs and outputs, each identified by a string id.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    public class UCS6000Module
    {
        /// <summary>
        /// Leaves both list properties null. Only the full constructor creates them.
        /// </summary>
        public UCS6000Module() { }
        /// <summary>
        /// Both lists are always created new, and the given items are copied in, so later changes
        /// to the caller's lists do not show here. A null or empty argument yields an empty list.
        /// </summary>
        public UCS6000Module(string sId, string sType, string sName, string sModNb, List<UCS6000Input> listUCS6000Inputs, List<UCS6000Output> listUCS6000Outputs)
        {
            this.Id = sId;
            this.Type = sType;
            this.Name = sName;
            this.ModNb = sModNb;
            this.ListUCS6000Outputs = new List<UCS6000Output>();
            if (listUCS6000Outputs != null && listUCS6000Outputs.Count > 0)
            {
                this.ListUCS6000Outputs.AddRange(listUCS6000Outputs);
            }
            this.ListUCS6000Inputs = new List<UCS6000Input>();
            if (listUCS6000Inputs != null && listUCS6000Inputs.Count > 0)
            {
                this.ListUCS6000Inputs.AddRange(listUCS6000Inputs);
            }
        }
        public string Id { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string ModNb { get; set; }
        public List<UCS6000Output> ListUCS6000Outputs { get; set; }
        public List<UCS6000Input> ListUCS6000Inputs { get; set; }
    }
    public class UCS6000Output
    {
        public UCS6000Output() { }
        /// <summary>
        /// Pairs a string id with an output number. UCS6000Input below does the same for inputs.
        /// </summary>
        public UCS6000Output(string sId, int output)
        {
            this.Id = sId;
            this.Output = output;
        }
        public string Id { get; set; }
        public int Output { get; set; }
    }
    public class UCS6000Input
    {
        public UCS6000Input() { }
        public UCS6000Input(string sId, int input)
        {
            this.Id = sId;
            this.Input = input;
        }
        public string Id { get; set; }
        public int Input { get; set; }
    }
}
