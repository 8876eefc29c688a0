/*
 * Parses one 17-byte criterion block. The block is a logic byte followed by four 4-byte input
 * records, each added to Criterions. PkNR and LastState are not set by parsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.CDG
{
    public class CDGConfigCriterion :IData
    {
        public int PkNR { get; set; }
        public CriterionLogic_TypeDef Logic { get; set; }
        public List<CDGConfigCriterionInput> Criterions { get; set; }
        public int LastState { get; set; }

        public CDGConfigCriterion()
        {
            if (Criterions == null)
                Criterions = new List<CDGConfigCriterionInput>();
        }

        public bool FromArrayConfig(List<byte> data)
        {
            try
            {
                int count = 0;
                // count walks the byte offsets, and each ElementAt(count++) moves it one byte
                // further.
                Logic = (CriterionLogic_TypeDef)(data.ElementAt(count++));
                // The four records of 4 bytes, plus the logic byte, give the 17 bytes that
                // ConfigFromByteArray cuts for each criterion. A shorter list makes ElementAt
                // throw, and extra bytes are ignored.
                for (int i = 0; i < 4; i++)
                {
                    CDGConfigCriterionInput input = new CDGConfigCriterionInput();
                    input.Mode = (CriterionInputMode_TypeDef)(data.ElementAt(count++));
                    input.ElementNr = data.ElementAt(count++);
                    input.EventType = data.ElementAt(count++);
                    input.Negation = data.ElementAt(count++);
                    // Inputs are appended, so parsing twice into the same object gives eight
                    // entries.
                    Criterions.Add(input);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
