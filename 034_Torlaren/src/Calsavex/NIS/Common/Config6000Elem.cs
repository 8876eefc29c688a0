/*
 * Holds one configuration element: a base parameter object plus lists of input and output numbers,
 * their string ids, the zones of the inputs, and input and output names. The full constructor
 * copies each list it is given into a new list of its own, so later changes to the caller's lists
 * do not reach this object. The base parameter object is kept by reference.
 */
using System.Collections.Generic;
using Torlaren.Integrations.Polon.Common;

namespace Calsavex.NIS.Common
{
    public class Config6000Elem
    {
        public BasePolonParameters BaseParam { get; set; }
        public List<byte> ListInputs { get; set; }
        public List<byte> ListOutputs { get; set; }
        public List<int> ListInputsInZone { get; set; }
        public List<string> ListIdInputs { get; set; }
        public List<string> ListIdOutputs { get; set; }
        /// <summary>
        /// Список имеющихся названий входов (для подсчета уникальности)
        /// </summary>
        public List<string> SNameInputs { get; set; }
        /// <summary>
        /// Список имеющихся названий выходов (для подсчета уникальности)
        /// </summary>
        public List<string> SNameOutputs { get; set; }
        /// <summary>
        /// Leaves every property null, so callers set them before use.
        /// </summary>
        public Config6000Elem()
        { }

        public Config6000Elem(BasePolonParameters pol, List<byte> listInputs, List<string> listIdInputs, List<byte> listOutputs, List<string> listIdOutputs, List<int> listInputsInZone, List<string> sNameInputs, List<string> sNameOutputs)
        {
            BaseParam = pol;
            // ListInputs and ListOutputs stay null when their argument is null or empty, so
            // readers must check them for null.
            if (listInputs != null && listInputs.Count > 0)
            {
                ListInputs = new List<byte>();
                ListInputs.AddRange((IEnumerable<byte>)listInputs);
            }
            if (listOutputs != null && listOutputs.Count > 0)
            {
                ListOutputs = new List<byte>();
                ListOutputs.AddRange((IEnumerable<byte>)listOutputs);
            }
            // Unlike the byte lists, an empty zone list still gives an empty list here; only a
            // null argument leaves ListInputsInZone null.
            if (listInputsInZone != null)
            {
                ListInputsInZone = new List<int>();
                ListInputsInZone.AddRange((IEnumerable<int>)listInputsInZone);
            }
            // The id and name lists are always created, so after this constructor they are never
            // null, only possibly empty.
            ListIdInputs = new List<string>();
            if (listIdInputs != null && listIdInputs.Count > 0)
            {
                ListIdInputs.AddRange((IEnumerable<string>)listIdInputs);
            }
            ListIdOutputs = new List<string>();
            if (listIdOutputs != null && listIdOutputs.Count > 0)
            {
                ListIdOutputs.AddRange((IEnumerable<string>)listIdOutputs);
            }
            SNameInputs = new List<string>();
            if (sNameInputs != null && sNameInputs.Count > 0)
            {
                SNameInputs.AddRange((IEnumerable<string>)sNameInputs);
            }
            SNameOutputs = new List<string>();
            if (sNameOutputs != null && sNameOutputs.Count > 0)
            {
                SNameOutputs.AddRange((IEnumerable<string>)sNameOutputs);
            }
        }
    }
}
