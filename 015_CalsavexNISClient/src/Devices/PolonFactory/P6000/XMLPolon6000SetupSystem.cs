/*
 * Reads a Polon 6000 setup XML document into in-memory lists in two ways. XMLPolon6000SetupSystem
 * deserializes whole sections with SerializationTool: line elements, crc, zones, alarm variants,
 * bus, timers, modules, lines, conventional lines and nodes. It then prunes the inputs and outputs
 * of UCS, IGNIS 2500 and PZB6000 line elements whose enabling mask bits are clear.
 * Polon6000SetupSystem walks the XML nodes by hand, parsing zones, central modules and line
 * elements field by field, and applies its own shift-based mask filter to line element I/O. Both
 * offer lookups of line elements by id and by zone once CreateNew has filled them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlaren.Integrations.Polon.P6000;
using Torlaren.Integrations.Polon.Common;
using Calsavex.NIS.Common;
using Utilities;
using NorroTor;
using Utilities.ExtensionMethods;
using System.Collections;
using Translation;

namespace Calsavex.NIS.Client.Devices.PolonFactory.P6000
{
    public class XMLPolon6000SetupSystem
    {
        // XML elements
        public List<XmlPolonConventionalLine> XMLConventionalLines = new List<XmlPolonConventionalLine>();
        public XmlPolonBus PolonBus { get; set; }
        public XmlPolonTimers PolonTimers { get; set; }

        public string CRCValue { get; set; }
        public List<Config6000Elem> configElementList = new List<Config6000Elem>();
        public List<setupSystemZone> setupZones = new List<setupSystemZone>();
        public List<setupSystemModule> modliststs = new List<setupSystemModule>();

        // XML element list
        public List<XmlPolonModule> XMLmodList = new List<XmlPolonModule>();
        public List<XmlPolonLine> XMLLineList = new List<XmlPolonLine>();
        public List<XmlPolonZone> XMLZoneList = new List<XmlPolonZone>();
        public List<XmlPolonNode> XMLNodeList = new List<XmlPolonNode>();
        public List<XmlPolonLineElement> XMLLineElementList = new List<XmlPolonLineElement>();
        public List<XmlPolonAlarmVariant> XMLAlarmVariantList = new List<XmlPolonAlarmVariant>();

        /// <summary>
        /// Set by CreateNew: true when a section failed to parse, in which case sections read
        /// before the failure keep their data and later ones stay at their initial values.
        /// </summary>
        public bool HasSerializationError { get; set; }
        /// <summary>
        /// Line elements are read first, so a failure in a later section still leaves
        /// XMLLineElementList filled. Any exception, including the NullReferenceException from
        /// reading InnerText when the crc node is absent, is logged with its inner exceptions and
        /// flagged instead of thrown, so callers must check HasSerializationError.
        /// </summary>
        public static XMLPolon6000SetupSystem CreateNew(System.Xml.XmlDocument doc)
        {
            var Polon6000SetupSystem = new XMLPolon6000SetupSystem();
            try
            {
                Polon6000SetupSystem.BuildConfigXMLElementList(doc.SelectSingleNode("//setup/system/line_elements"));
                Polon6000SetupSystem.CRCValue = doc.SelectSingleNode("//setup/crc").InnerText;
                Polon6000SetupSystem.XMLZoneList = SerializationTool.ConvertNode<List<XmlPolonZone>>(doc.SelectSingleNode("//setup/system/zones"));
                Polon6000SetupSystem.XMLAlarmVariantList = SerializationTool.ConvertNode<List<XmlPolonAlarmVariant>>(doc.SelectSingleNode("//setup/system/alarm_variants"));
                Polon6000SetupSystem.PolonBus = SerializationTool.ConvertNode<XmlPolonBus>(doc.SelectSingleNode("//setup/system/bus"));
                Polon6000SetupSystem.PolonTimers = SerializationTool.ConvertNode<XmlPolonTimers>(doc.SelectSingleNode("//setup/system/timers"));
                Polon6000SetupSystem.XMLmodList = SerializationTool.ConvertNode<List<XmlPolonModule>>(doc.SelectSingleNode("//setup/system/modules"));
                Polon6000SetupSystem.XMLLineList = SerializationTool.ConvertNode<List<XmlPolonLine>>(doc.SelectSingleNode("//setup/system/lines"));
                Polon6000SetupSystem.XMLConventionalLines = SerializationTool.ConvertNode<List<XmlPolonConventionalLine>>(doc.SelectSingleNode("//setup/system/conventional_lines"));
                Polon6000SetupSystem.XMLNodeList = SerializationTool.ConvertNode<List<XmlPolonNode>>(doc.SelectSingleNode("//setup/system/nodes"));
                Polon6000SetupSystem.HasSerializationError = false;
            }
            catch(Exception ex)
            {
                Polon6000SetupSystem.HasSerializationError = true;
                LogsTools.AddErrorToFileWithInnerExceptions("Xml Polon6000 serialization error. ", ex);
            }
            
            return Polon6000SetupSystem;
        }

        /// <summary>
        /// Searches configElementList rather than XMLLineElementList and returns the first element
        /// whose base id equals sId by ordinal string comparison, or null when none matches.
        /// </summary>
        public Config6000Elem GetConfig6000ElemById(string sId)
        {
            return configElementList.Where(c6000e => c6000e.BaseParam.Id == sId).FirstOrDefault();
        }

        /// <summary>
        /// Filters the already pruned XMLLineElementList by zone number; a zone with no elements
        /// yields an empty list.
        /// </summary>
        public List<XmlPolonLineElement> GetConfig6000ElemFromZone(int zoneNb)
        {
            var list = XMLLineElementList.Where(x => x.ZoneNumber == zoneNb).ToList();
            if (list == null)
            {
                list = new List<XmlPolonLineElement>();
            }
            return list;
        }

        /// <summary>
        /// Replaces XMLLineElementList with the deserialized section after masked I/O has been
        /// removed, so every later lookup sees only enabled inputs and outputs.
        /// </summary>
        public void BuildConfigXMLElementList(System.Xml.XmlNode elemList)
        {
            List<XmlPolonLineElement> list = SerializationTool.ConvertNode<List<XmlPolonLineElement>>(elemList);
            XMLLineElementList = RemoveMaskedIOFromPolonLineElementList(list);
        }

        /// <summary>
        /// Returns one entry per element, in the same order; only UCS, IGNIS 2500 and PZB6000
        /// elements have their input and output lists rebuilt, and all others pass through
        /// unchanged. Each mask test gets its index from IndexOf, the first position of an equal
        /// item, which matches the loop counter only while the list holds no duplicates.
        /// </summary>
        private List<XmlPolonLineElement> RemoveMaskedIOFromPolonLineElementList(List<XmlPolonLineElement> list)
        {
            var outList = new List<XmlPolonLineElement>();
            foreach (var element in list)
            {
                // newPolonElement holds the same input and output list references as element, so
                // changing those lists through either name affects both.
                var newPolonElement = element;
                
                // walk-through: usługa CSW

                // elementy inputów z maski, przetwarzanie inputów
                if (element.IsUCSElement())
                {
                    List<XmlPolonLineElementInput> newUCSInputs = new List<XmlPolonLineElementInput>();
                    List<XmlPolonLineElementOutput> newUCSOutputs = new List<XmlPolonLineElementOutput>();
                    int mgl_mask = Convert.ToInt32(element.MGL_MASK);

                    // Input 0 is always kept; input k is kept only when IsBitSet reports mgl_mask
                    // bit k - 1 as set.
                    for (int i = 0; i < element.LineElementInputs.Count; i++)
                    {
                        var input = element.LineElementInputs[i];
                        if (GetConditionInputNEW(element.LineElementInputs.IndexOf(input), mgl_mask))
                        {
                            newUCSInputs.Add(input);
                        }
                    }

                    var mpwd_mask = Convert.ToInt32(element.MPWD_MASK);
                    // Outputs 0 to 7 are gated by mgl_mask, outputs 8 to 17 by mpwd_mask in pairs,
                    // and outputs from 18 on are always kept; see GetConditionOutputNEW.
                    for (int i = 0; i < element.LineElementOutputs.Count; i++)
                    {
                        var output = element.LineElementOutputs[i];
                        if (GetConditionOutputNEW(element.LineElementOutputs.IndexOf(output), ref mgl_mask, ref mpwd_mask))
                        {
                            newUCSOutputs.Add(output);
                        }
                        else
                        {
                            Console.WriteLine("");
                        }
                    }

                    newPolonElement.LineElementInputs = newUCSInputs;
                    newPolonElement.LineElementOutputs = newUCSOutputs;
                }

                // walk-through: usługa serwisowo-diagnostyczna IGNIS 2500
                else if (element.IsIgnis2500Element()) // ignis
                {
                    var iniqNewTList = new List<XmlPolonIgnisElementOutput>();
                    List<XmlPolonIgnisElementInput> iniqNewRList = new List<XmlPolonIgnisElementInput>();
                    int msg_mask = Convert.ToInt32(element.MSG_MASK);
                    int io_mask = Convert.ToInt32(element.IO_MASK);

                    // CanAddIgnisInput decides each input and, through its ref parameters, also
                    // sets the input's IOType and the extension module name. type and extendModule
                    // are declared fresh on every pass, so a value chosen for one input never
                    // leaks into the next.
                    for (int i = 0; i < element.LineElementInputs.Count; i++)
                    {
                        var input = element.LineElementInputs[i];
                        var desc = input.Description.Contains("mks1 pk1");
                        var type = PolonIOType.Input_Output;
                        string extendModule = "";
                        if (CanAddIgnisInput(element.LineElementInputs.IndexOf(input), ref msg_mask, ref io_mask, ref type, ref extendModule))
                        {
                            input.IOType = type;
                            XmlPolonIgnisElementInput el = new XmlPolonIgnisElementInput(input);
                            el.IgnisExtendModule = extendModule;
                            iniqNewRList.Add(el);
                        }
                    }

                    // The kept inputs were collected into iniqNewRList before this clear, because
                    // the list being cleared is the same one just iterated; clearing first would
                    // leave nothing to filter.
                    if (newPolonElement.LineElementInputs != null)
                    {
                        newPolonElement.LineElementInputs.Clear();
                    }

                    // Kept inputs are re-added, in their original order, as
                    // XmlPolonIgnisElementInput wrappers that carry the extension module name.
                    foreach (var input in iniqNewRList)
                    {
                        newPolonElement.LineElementInputs.Add(input);
                    }

                    /// outputy
                    foreach (var output in element.LineElementOutputs)
                    {
                        XmlPolonIgnisElementOutput el = new XmlPolonIgnisElementOutput(output);
                        iniqNewTList.Add(el);
                    }
                    if (newPolonElement.LineElementOutputs != null)
                    {
                        newPolonElement.LineElementOutputs.Clear();
                    }
                    foreach (var output in iniqNewTList)
                    {
                        newPolonElement.LineElementOutputs.Add(output);
                    }
                }

                // walk-through: PZB6000
                else if (element.IsPZB6000Element())
                {
                    // Unlike the UCS branch, this branch treats mzs_mask as a single value
                    // compared with 1, not as a set of bits.
                    List<XmlPolonLineElementInput> newUCSInputs = new List<XmlPolonLineElementInput>();
                    List<XmlPolonLineElementOutput> newUCSOutputs = new List<XmlPolonLineElementOutput>();
                    int mzs_mask = Convert.ToInt32(element.MZS_MASK);

                    for (int i = 0; i < element.LineElementInputs.Count; i++)
                    {
                        var input = element.LineElementInputs[i];
                        if (CanAddPZBInput(element.LineElementInputs.IndexOf(input), mzs_mask))
                        {
                            newUCSInputs.Add(input);
                        }
                    }

                    for (int i = 0; i < element.LineElementOutputs.Count; i++)
                    {
                        var output = element.LineElementOutputs[i];
                        if (CanAddPZBOutput(element.LineElementOutputs.IndexOf(output), mzs_mask))
                        {
                            newUCSOutputs.Add(output);
                        }
                    }

                    newPolonElement.LineElementInputs = newUCSInputs;
                    newPolonElement.LineElementOutputs = newUCSOutputs;
                }

                outList.Add(newPolonElement);
            }
            return outList;
        }
        /// <summary>
        /// Inputs 0 to 2 and outputs 0 and 1 always pass, and higher indices pass only when
        /// mzs_mask is exactly 1. For example, a mask of 3 also has its low bit set, yet with it
        /// input 3 is dropped.
        /// </summary>
        private bool CanAddPZBInput(int i, int mzs_mask)
        {
            var isOk = false;
            if ((i <= 2) || (i > 2 && mzs_mask == 1))
            {
                isOk = true;
            }
            return isOk;
        }
        private bool CanAddPZBOutput(int i, int mzs_mask)
        {
            var isOk = false;
            if ((i <= 1) || (i > 1 && mzs_mask == 1))
            {
                isOk = true;
            }
            return isOk;
        }
        /// <summary>
        /// Decides one IGNIS 2500 input by index in bands. Inputs 0 to 13 are always kept. Inputs
        /// 14 to 45 are gated by msg_mask: since (i - 14) / 16 is 0 or 1, inputs 14 to 29 use bit 0
        /// and 30 to 45 use bit 1. From 46 on, every input is dropped when io_mask is 0; otherwise
        /// a value read from io_mask decides.
        /// </summary>
        private bool CanAddIgnisInput(int i, ref int msg_mask, ref int io_mask, ref PolonIOType type, ref string extendModule)
        {
            var iOk = false;
           
            if(i < 14)
            {
                iOk = true;
            }
            else if (i >= 14 && i < 46)
            {
                iOk = msg_mask.IsBitSet((i - 14) / 16);
                type = PolonIOType.Input_Output;
            }
            else if (io_mask == 0)
            {
                iOk = false;
            }
            else
            {
                // The mask is turned into bytes and a BitArray so that GetValue(0, 2) serves
                // inputs 46 to 51 and GetValue(2, 2) serves inputs 52 onward.
                byte[] n = io_mask.ConvertToBytes();
                BitArray ba = new BitArray(n);
                int e = 0;
                if (i >= 46 && i <= 51)
                {
                    e = ba.GetValue(0, 2);
                    // A value of 1 keeps the whole band, while any other value keeps only the
                    // first four inputs of each band, 46 to 49 or 52 to 55. For example, with e =
                    // 2 input 48 is kept and input 50 is dropped.
                    if (e == 1)
                    {
                        iOk = true;
                    }
                    else
                    {
                        iOk = i <= 49;
                    }
                }
                else
                {
                    e = ba.GetValue(2, 2);
                    if(e == 1)
                    {
                        iOk = true;
                    }
                    else
                    {
                        iOk = i <= 55;
                    }
                }

                // The same value also picks the input type and module name. A value of 1 gives
                // Input_Output with the module named for code 80, 2 gives Neutral with code 83,
                // and 3 gives Output with code 81. Any other value leaves type and extendModule as
                // the caller set them.
                if (e == 1)
                {
                    extendModule = P6000CentralModuleType.GetModuleName("80");
                    type = PolonIOType.Input_Output;
                }
                else if (e == 2)
                {
                    type = PolonIOType.Neutral;
                    extendModule = P6000CentralModuleType.GetModuleName("83");
                }
                else if (e == 3)
                {
                    type = PolonIOType.Output;
                    extendModule = P6000CentralModuleType.GetModuleName("81");
                }
            }

            return iOk;
        }
        /// <summary>
        /// Tests one UCS output by index. Indices 0 to 7 use mgl_mask.IsBitSet(i), and 8 to 17 use
        /// mpwd_mask bit (i - 8) / 2, so outputs 8 and 9 share bit 0 and outputs 16 and 17 share
        /// bit 4. Any other index is kept. The masks are only read here, unlike the shifting
        /// GetCondition further down.
        /// </summary>
        private bool GetConditionOutputNEW(int i, ref int mgl_mask, ref int mpwd_mask)
        {
            if (i >= 0 && i < 8)
            {
                return mgl_mask.IsBitSet(i);
            }
            else if(i >= 8 && i < 18)
            {
                return mpwd_mask.IsBitSet((i - 8) / 2);
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Input 0 has no mask bit and is always kept; input k tests mgl_mask bit k - 1, so the
        /// mask starts at the second input.
        /// </summary>
        private static bool GetConditionInputNEW(int inputIndex, int mgl_mask)
        {
            return (inputIndex == 0 || mgl_mask.IsBitSet(inputIndex - 1));
        }
    }

    /// <summary>
    /// Parses the setup XML node by node rather than through a deserializer. It has no error
    /// handling, so a missing required child element or an unparsable number throws out of
    /// CreateNew.
    /// </summary>
    public class Polon6000SetupSystem
    {
        const string MGL_MASK = "mgl_mask";
        const string MPWD_MASK = "mpwd_mask";
        const string ZONE = "zone";
        const string INPUTS = "inputs";
        const string OUTPUTS = "outputs";
        const string ID = "id";
        const string NR = "nr";
        const string LINE = "line";
        const string SERIAL_NR = "serial_nr";
        const string TYPE = "type";
        const string DESCRIPT = "descript";
        const string DESCRIPTION = "description";
        /// <summary>
        /// Misspelled tag name, read as a fallback when a zone has no description element.
        /// </summary>
        const string DESCRIPTON = "descripton";

        public List<Config6000Elem> configElementList = new List<Config6000Elem>();
        public List<setupSystemZone> setupZones = new List<setupSystemZone>();
        public List<setupSystemModule> modliststs = new List<setupSystemModule>();

        // XML element list
        public List<XmlPolonModule> XMLmodList = new List<XmlPolonModule>();

        /// <summary>
        /// Line elements are found by tag name anywhere in the document, while zones and modules
        /// come from their fixed paths under setup/system.
        /// </summary>
        public static Polon6000SetupSystem CreateNew(System.Xml.XmlDocument doc)
        {            
            var Polon6000SetupSystem = new Polon6000SetupSystem();
            Polon6000SetupSystem.BuildConfigElementList(doc.GetElementsByTagName("line_element"));
            Polon6000SetupSystem.BuildConfigZone(doc.SelectNodes("//setup/system/zones/zone"));
            Polon6000SetupSystem.BuildConfigModul(doc.SelectNodes("//setup/system/modules/module"));
            return Polon6000SetupSystem;
        }
        public Config6000Elem GetConfig6000ElemById(string sId)
        {
            return configElementList.Where(c6000e => c6000e.BaseParam.Id == sId).FirstOrDefault();
        }
        public List<Config6000Elem> GetConfig6000ElemFromZone(int zoneNb)
        {
            return configElementList.Where(c6000e => c6000e.BaseParam.ZoneNb == zoneNb).ToList();
        }
        /// <summary>
        /// Replaces any earlier list with the elements read from elemList, so calling it again
        /// discards previous results.
        /// </summary>
        public void BuildConfigElementList(System.Xml.XmlNodeList elemList)
        {
            if (configElementList == null)
            {
                configElementList = new List<Config6000Elem>();
            }
            configElementList = ReadLinearElements(elemList);
        }
        /// <summary>
        /// Appends to setupZones without clearing, so calling it twice on the same nodes duplicates
        /// each zone. Each zone needs an nr child. Its text comes from description, then from the
        /// misspelled descripton, and otherwise from the translated word for Zone followed by a
        /// space and the number.
        /// </summary>
        public void BuildConfigZone(System.Xml.XmlNodeList zoneList)
        {
            setupSystemZone zonetmp;
            foreach (System.Xml.XmlNode i in zoneList)
            {
                zonetmp = new setupSystemZone() { nr = Int32.Parse(i[NR].InnerText) };
                if (i[DESCRIPTION] != null)
                {
                    zonetmp.descripton = i[DESCRIPTION].InnerText;
                }
                else if (i[DESCRIPTON] != null)
                {
                    zonetmp.descripton = i[DESCRIPTON].InnerText;
                }
                else
                {
                    zonetmp.descripton = Translation.dictionary.Instance["Zone"] + " " + zonetmp.nr.ToString();
                }

                setupZones.Add(zonetmp);
            }
        }

        internal void BuildConfigModul(System.Xml.XmlNodeList centralModules6000List)
        {
            foreach (System.Xml.XmlNode module6000 in centralModules6000List)
            {
                BuildAndAddConfigModul(module6000);
            }
        }

        /// <summary>
        /// Converting id to UInt32, nr to UInt16 and type to Byte throws OverflowException for
        /// out-of-range text, such as a type of 300. Every child of inputs must carry id, nr and
        /// zone, and every child of outputs must carry id and nr. Missing or empty inputs and
        /// outputs give zero-length arrays rather than null. Modules accumulate across calls.
        /// </summary>
        private void BuildAndAddConfigModul(System.Xml.XmlNode module6000)
        {
            var xmlModule6000 = new setupSystemModule()
            {
                id = Convert.ToUInt32(module6000[ID].InnerText),
                nr = Convert.ToUInt16(module6000[NR].InnerText),
                type = Convert.ToByte(module6000[TYPE].InnerText)
            };
            if (module6000[INPUTS] != null && module6000[INPUTS].HasChildNodes)
            {
                xmlModule6000.inputs = new setupSystemModuleInput[module6000[INPUTS].ChildNodes.Count];
                for (int i = 0; i < xmlModule6000.inputs.Length; i++)
                {
                    xmlModule6000.inputs[i] = new setupSystemModuleInput()
                    {
                        id = Convert.ToUInt16(module6000[INPUTS].ChildNodes[i][ID].InnerText),
                        nr = Convert.ToUInt16(module6000[INPUTS].ChildNodes[i][NR].InnerText),
                        zone = Convert.ToUInt16(module6000[INPUTS].ChildNodes[i][ZONE].InnerText),
                    };
                }
            }
            else
            {
                xmlModule6000.inputs = new setupSystemModuleInput[0];
            }

            if (module6000[OUTPUTS] != null && module6000[OUTPUTS].HasChildNodes)
            {
                xmlModule6000.outputs = new setupSystemModuleOutput[module6000[OUTPUTS].ChildNodes.Count];
                for (int i = 0; i < xmlModule6000.outputs.Length; i++)
                {
                    xmlModule6000.outputs[i] = new setupSystemModuleOutput()
                    {
                        id = Convert.ToUInt16(module6000[OUTPUTS].ChildNodes[i][ID].InnerText),
                        nr = Convert.ToUInt16(module6000[OUTPUTS].ChildNodes[i][NR].InnerText),
                    };
                }
            }
            else
            {
                xmlModule6000.outputs = new setupSystemModuleOutput[0];
            }
            modliststs.Add(xmlModule6000);
        }

        /// <summary>
        /// One Config6000Elem per node, in document order.
        /// </summary>
        private List<Config6000Elem> ReadLinearElements(System.Xml.XmlNodeList elemList)
        {
            List<Config6000Elem> elements6000 = new List<Config6000Elem>();
            foreach (System.Xml.XmlNode node in elemList)
            {
                elements6000.Add(ReadLinear6000(node));
            }
            return elements6000;
        }

        /// <summary>
        /// Builds one line element from its XML. id, line, nr and serial_nr are required, descript
        /// is optional, and a missing zone becomes zone 0. Kept inputs and outputs go into parallel
        /// lists where one index describes one item. A missing description is stored as an empty
        /// string so those lists stay aligned.
        /// </summary>
        private Config6000Elem ReadLinear6000(System.Xml.XmlNode elem)
        {
            var basePolonParam = new BasePolonParameters()
            {
                Id = elem[ID].InnerText,
                Line = Int32.Parse(elem[LINE].InnerText),
                Nr = Int32.Parse(elem[NR].InnerText),
                SerialNumber = elem[SERIAL_NR].InnerText
            };
            if (elem[DESCRIPT] != null)
            {
                basePolonParam.Description = elem[DESCRIPT].InnerText;
            }
            if (elem[ZONE] != null)
            {
                basePolonParam.ZoneNb = Int32.Parse(elem[ZONE].InnerText);
            }
            else
            {
                basePolonParam.ZoneNb = 0;
            }
            // maskaWejsc is a separate copy of mgl_mask for the inputs, because GetCondition
            // shifts the mask it is given and inputs and outputs must each start from the
            // unshifted value.
            int zone, mgl_mask = 0, maskaWejsc = 0, mpwd_mask = 0;
            byte nr, nrOut;
            string Id, IdOut;
            bool useMask;
            List<byte> inputsNr = new List<byte>();
            List<string> inputsId = new List<string>();
            List<byte> outputsNr = new List<byte>();
            List<string> outputsId = new List<string>();
            List<int> inputsZones = new List<int>();
            string tmpDescInput = "";
            List<string> inputsDescriptions = new List<string>();
            string tmpDescOutput = "";
            List<string> outputsDescriptions = new List<string>();
            // Masking applies only when the element type equals "97"; otherwise every input and
            // output is kept, although GetCondition still shifts the masks.
            useMask = basePolonParam.Type == "97";
            if (elem[MGL_MASK] != null)
            {
                mgl_mask = Convert.ToInt32(elem[MGL_MASK].InnerText);
                maskaWejsc = mgl_mask;
            }
            if (elem[MPWD_MASK] != null)
            {
                mpwd_mask = Convert.ToInt32(elem[MPWD_MASK].InnerText);
            }
            if (elem[INPUTS] != null && elem[INPUTS].HasChildNodes)
            {
                // GetCondition is called for every index in ascending order, whether the item is
                // kept or not, because its shifting relies on exactly one call per position.
                for (int i = 0; i < elem[INPUTS].ChildNodes.Count; i++)
                {
                    if (GetCondition(true, i, useMask, ref maskaWejsc, ref mpwd_mask))
                    {
                        if (elem[INPUTS].ChildNodes[i][DESCRIPTION] != null)
                        {
                            tmpDescInput = elem[INPUTS].ChildNodes[i][DESCRIPTION].InnerText;
                            inputsDescriptions.Add(tmpDescInput);
                        }
                        else
                        {
                            inputsDescriptions.Add("");
                        }

                        Id = elem[INPUTS].ChildNodes[i][ID].InnerText;
                        // Numbers are parsed as bytes, so text outside 0 to 255 throws.
                        nr = byte.Parse(elem[INPUTS].ChildNodes[i][NR].InnerText);
                        zone = int.Parse(elem[INPUTS].ChildNodes[i][ZONE].InnerText);
                        inputsNr.Add(nr);
                        inputsZones.Add(zone);
                        inputsId.Add(Id);
                    }
                }
            }
            if (elem[OUTPUTS] != null && elem[OUTPUTS].HasChildNodes)
            {
                for (int i = 0; i < elem[OUTPUTS].ChildNodes.Count; i++)
                {

                    if (GetCondition(false, i, useMask, ref mgl_mask, ref mpwd_mask))
                    {

                        if (elem[OUTPUTS].ChildNodes[i][DESCRIPTION] != null)
                        {
                            tmpDescOutput = elem[OUTPUTS].ChildNodes[i][DESCRIPTION].InnerText;
                            outputsDescriptions.Add(tmpDescOutput);
                        }
                        else
                        {
                            outputsDescriptions.Add("");
                        }

                        IdOut = elem[OUTPUTS].ChildNodes[i][ID].InnerText;
                        nrOut = byte.Parse(elem[OUTPUTS].ChildNodes[i][NR].InnerText);
                        outputsNr.Add(nrOut);
                        outputsId.Add(IdOut);
                    }
                }
            }
            return new Config6000Elem(basePolonParam, inputsNr, inputsId, outputsNr, outputsId, inputsZones, inputsDescriptions, outputsDescriptions);
        }

        /// <summary>
        /// Returns whether input or output i is kept and advances the mask through ref, so the next
        /// call sees the next bit; calls must come in order from 0. For inputs, index 0 is always
        /// kept and does not shift. Example with mgl_mask 5 (binary 101): input 1 tests 1, is kept,
        /// and the mask becomes 2. Input 2 tests 0, is dropped, and the mask becomes 1. Input 3 is
        /// kept and the mask becomes 0.
        /// </summary>
        private bool GetCondition(bool isInput, int i, bool useMask, ref int mgl_mask, ref int mpwd_mask)
        {
            if (isInput)
            {
                var result = !useMask || useMask && (i == 0 || (mgl_mask & 1) == 1);
                if (i > 0)
                {
                    mgl_mask = mgl_mask >> 1;
                }
                return result;
            }
            else if (i >= 0 && i < 8)
            {
                var result = !useMask || useMask && (mgl_mask & 1) == 1;
                mgl_mask = mgl_mask >> 1;
                return result;
            }
            else if (i >= 8 && i < 18)
            {
                var result = !useMask || useMask && (mpwd_mask & 1) == 1;
                if (i % 2 == 1)
                {
                    mpwd_mask = mpwd_mask >> 1;
                }
                return result;
            }
            // Outputs from index 18 on are always kept.
            return true;
        }
    }
}
