using Calsavex.NIS.Common;

using System.Collections.Generic;

namespace Calsavex.NIS.Client.Devices.PolonFactory
{
    /// <summary>
    /// ConfigElement class
    /// 
    /// used for setting config (Elements/Central)
    /// </summary>
    public class ConfigElement
    {
        /// <summary>
        /// No-param c'tor
        /// </summary>
        public ConfigElement()
        {
        }

        /// <summary>
        /// Overloaded c'tor
        /// </summary>
        /// <param name="sId"></param>
        /// <param name="sType"></param>
        /// <param name="loopNb"></param>
        /// <param name="elemNb"></param>
        /// <param name="listInputs"></param>
        /// <param name="listOutputs"></param>
        /// <param name="listModules"></param>
        public ConfigElement(string sId, string sType, int loopNb, int elemNb, List<int> listInputs, List<int> listOutputs, 
            List<UCS6000Module> listModules, List<string> listIDInputsEWK, List<string> listIDInputsUCS6000)
        {
            Id = sId;
            Type = sType;
            // LoopNb and ElemNb are stored without any range check; the no-param constructor
            // leaves both at 0.
            LoopNb = loopNb;
            ElemNb = elemNb;
            // A null or empty list leaves ListInputs null rather than empty, so readers must
            // null-check before iterating. Copying into a new list keeps later changes to the
            // caller's list out of this element.
            if ((listInputs != null) && (listInputs.Count > 0))
            {
                ListInputs = new List<int>();
                ListInputs.AddRange(listInputs);
            }
            // Same rule as ListInputs: null or empty input leaves ListOutputs null.
            if ((listOutputs != null) && (listOutputs.Count > 0))
            {
                ListOutputs = new List<int>();
                ListOutputs.AddRange(listOutputs);
            }
            // Same rule: null or empty input leaves ListModules null.
            if ((listModules != null) && (listModules.Count > 0))
            {
                ListModules = new List<UCS6000Module>();
                ListModules.AddRange(listModules);
            }
            // Unlike the three lists above, an empty EWK list is kept as a new empty list; only
            // null stays null, so "not given" and "given but empty" remain distinguishable.
            if (listIDInputsEWK != null)
            {
                ListIDInputsEWK = new List<string>();
                ListIDInputsEWK.AddRange(listIDInputsEWK);
            }
            // Same rule as the EWK list: empty is kept as empty, null stays null.
            if (listIDInputsUCS6000 != null)
            {
                ListIDInputsUCS6000 = new List<string>();
                ListIDInputsUCS6000.AddRange(listIDInputsUCS6000);
            }
        }

        /// <summary>
        /// Element ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Element Type
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// Element LoopNb - if applicaple
        /// </summary>
        public int LoopNb { get; set; }
        /// <summary>
        /// Element Number on Loop - if applicaple
        /// </summary>
        public int ElemNb { get; set; }
        /// <summary>
        /// Element Inputs List
        /// </summary>
        public List<int> ListInputs { get; set; }
        /// <summary>
        /// Element Outputs List
        /// </summary>
        public List<int> ListOutputs { get; set; }
        /// <summary>
        /// Modules list for UCS Central
        /// </summary>
        public List<UCS6000Module> ListModules { get; set; }
        /// <summary>
        /// Lis of input Ids for an EWK
        /// </summary>
        public List<string> ListIDInputsEWK { get; set; }
        /// <summary>
        /// Lis of input Ids for an UCS
        /// </summary>
        public List<string> ListIDInputsUCS6000 { get; set; }
    }

    /// <summary>
    /// CentralOutputType class
    /// 
    /// used for setting config (CentralOutputType)
    /// </summary>
    public class CentralOutputType
    {
        /// <summary>
        /// No-param c'tor
        /// </summary>
        public CentralOutputType()
        {
        }

        /// <summary>
        /// Overloaded c'tor
        /// </summary>
        /// <param name="sId"></param>
        /// <param name="sType"></param>
        public CentralOutputType(string sId, string sType)
        {
            // Both values are stored as given; null is accepted.
            Id = sId;
            Type = sType;
        }

        /// <summary>
        /// Output Id on Central
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Element Type
        /// </summary>
        public string Type { get; set; }
    }
}
