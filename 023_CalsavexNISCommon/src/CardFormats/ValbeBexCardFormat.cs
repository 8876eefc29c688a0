/*
 * Card format settings made of total bits, valid bits and three parity bit values, with a copy
 * constructor that copies each field. GetCardFormat turns these five values into a CardFormat
 * entity from ZENRIREN.Core.Entities.
 */
using System;
using ZENRIREN.Core.Entities;

namespace Calsavex.NIS.Common.CardFormats
{
    [Serializable]
    public class ValbeBexCardFormat : IValbeBexCardFormat
    {
        public ValbeBexCardFormat()
        {
        }

        public ValbeBexCardFormat(IValbeBexCardFormat cardFormat)
        {
            TotalBits = cardFormat.TotalBits;
            ValidBits = cardFormat.ValidBits;
            ParityBit1 = cardFormat.ParityBit1;
            ParityBit2 = cardFormat.ParityBit2;
            ParityBit3 = cardFormat.ParityBit3;
        }

        public int TotalBits { get; set; }

        public int ValidBits { get; set; }

        public int ParityBit1 { get; set; }

        public int ParityBit2 { get; set; }

        public int ParityBit3 { get; set; }

        public CardFormat GetCardFormat()
        {
            // Each call builds a new object, so later changes to it do not flow back into these
            // properties.
            return new CardFormat { TotalBits = TotalBits, ValidBits = ValidBits, ParityBit1 = ParityBit1, ParityBit2 = ParityBit2, ParityBit3 = ParityBit3 };
        }
    }
}
