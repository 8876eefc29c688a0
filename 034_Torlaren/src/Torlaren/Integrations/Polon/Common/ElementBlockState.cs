/*
 * Decodes one 16-bit block register into fifteen flags, where bits 0 to 14 each mark a block by a
 * different kind of source, and compares two decoded states. A state is built once from a register
 * and read through getters. IsTheSameBlockState then tells a caller whether a fresh reading
 * changed any flag. Bit 15 is never read.
 */
using System;

namespace Torlaren.Integrations.Polon.Common
{
    [Serializable]
    public class ElementBlockState : ElementActionState
    {
        /// <summary>
        /// False only for the register value 65535, and the comparison does not include it.
        /// </summary>
        bool elementExist = false;

        bool BlockModule = false;        // moduł
        bool BlockLine = false;          // pętla
        bool BlockLinearElement = false; // element liniowy
        bool BlockZone = false;          // strefa
        bool BlockControlOutput = false; // wyjście sterujące
        bool BlockInputControl = false;  // wejście sterujące
        bool BlockGroupOutput = false;   // grupowa odpowiedź sterująca
        bool BlockAlarmWariants = false; // odpowiedź alarmowa
        bool BlockFireDevice = false;    // sprzęt przeciwpożarowy
        bool BlockCriterion = false;     // kryterium
        bool BlockNode = false;          // węzeł centrali
        bool BlockHarmonogram = false;   // harmonogram
        bool BlockConvensionalLine = false;// linia konwencjonalna
        bool BlockButton = false;        // przycisk
        bool BlockCentral = false;        // central

        /// <summary>
        /// Matters when reading the flags, because an absent element (65535) decodes with all
        /// fifteen block flags true.
        /// </summary>
        public bool ElementExist
        {
            get { return elementExist; }
        }

        public bool BlockedByModule
        {
            get { return BlockModule; }
        }

        public bool BlockedByLine
        {
            get { return BlockLine; }
        }        // 0 - pętla

        public bool BlockedByLinearElement
        {
            get { return BlockLinearElement; }
        } // 1 - element liniowy

        public bool BlockedByZone
        {
            get { return BlockZone; }
        }          // 2 - strefa

        public bool BlockedByInputControl
        {
            get { return BlockInputControl; }
        }  // 4 - wejście sterujące

        public bool BlockedByOutputControl
        {
            get { return BlockControlOutput; }
        } // 3 - wyjście sterujące

        public bool BlockedByOutputGroup
        {
            get { return BlockGroupOutput; }
        }   // 5 - grupowa odpowiedź sterująca

        public bool BlockedByAlarmWariants
        {
            get { return BlockAlarmWariants; }
        } // 6 - odpowiedź alarmowa

        public bool BlockedByFireDevices
        {
            get { return BlockFireDevice; }
        }    // 7 - sprzęt przeciwpożarowy

        public bool BlockedByCriterions
        {
            get { return BlockCriterion; }
        }     // 8 - kryterium

        public bool BlockedByCentralNode
        {
            get { return BlockNode; }
        }          // 9 - węzeł centrali

        public bool BlockedByHarmonogram
        {
            get { return BlockHarmonogram; }
        }   // 10 - harmonogram

        public bool BlockedByConvensionalLines
        {
            get { return BlockConvensionalLine; }
        } // 11 - linia konwencjonalna

        public bool BlockedByButtons
        {
            get { return BlockButton; }
        }        // 12 - przyciski

        public bool BlockedByCentral
        {
            get { return BlockCentral; }
        }        // 13 - central

        /// <summary>
        /// Private, so outside code has to supply a register value.
        /// </summary>
        private ElementBlockState()
        { }

        /// <summary>
        /// Each flag takes the bit whose value is its mask. For example, 0x000A (bits 1 and 3) sets
        /// BlockedByLine and BlockedByZone and nothing else. At 65535 all fifteen flags read true
        /// while ElementExist is false.
        /// </summary>
        public ElementBlockState(ushort register)
        {
            elementExist = !(register == 65535);
            BlockModule = ((register & (ushort)1) == (ushort)1);
            BlockLine = ((register & (ushort)2) == (ushort)2);
            BlockLinearElement = ((register & (ushort)4) == (ushort)4);
            BlockZone = ((register & (ushort)8) == (ushort)8);
            BlockControlOutput = ((register & (ushort)16) == (ushort)16);
            BlockInputControl = ((register & (ushort)32) == (ushort)32);
            BlockGroupOutput = ((register & (ushort)64) == (ushort)64);
            BlockAlarmWariants = ((register & (ushort)128) == (ushort)128);
            BlockFireDevice = ((register & (ushort)256) == (ushort)256);
            BlockCriterion = ((register & (ushort)512) == (ushort)512);
            BlockNode = ((register & (ushort)1024) == (ushort)1024);
            BlockHarmonogram = ((register & (ushort)2048) == (ushort)2048);
            BlockConvensionalLine = ((register & (ushort)4096) == (ushort)4096);
            BlockButton = ((register & (ushort)8192) == (ushort)8192);
            BlockCentral = ((register & (ushort)16384) == (ushort)16384);
        }


        /// <summary>
        /// Compares the fifteen flags in a fixed order and returns false at the first mismatch;
        /// ElementExist and bit 15 are not compared. States built from 0x7FFF and 0xFFFF give true,
        /// even though only the first has ElementExist true. States from 0x0001 and 0x0003 give
        /// false at BlockedByLine. A null argument throws NullReferenceException.
        /// </summary>
        public bool IsTheSameBlockState(ElementBlockState newBlockState)
        {
            // Stays true and is returned only when no flag differs.
            bool result = true;

            if (BlockedByModule != newBlockState.BlockedByModule)
                return false;
            if (BlockedByLine != newBlockState.BlockedByLine)
                return false;
            if (BlockedByLinearElement != newBlockState.BlockedByLinearElement)
                return false;
            if (BlockedByZone != newBlockState.BlockedByZone)
                return false;
            if (BlockedByOutputControl != newBlockState.BlockedByOutputControl)
                return false;
            if (BlockedByInputControl != newBlockState.BlockedByInputControl)
                return false;
            if (BlockedByOutputGroup != newBlockState.BlockedByOutputGroup)
                return false;
            if (BlockedByAlarmWariants != newBlockState.BlockedByAlarmWariants)
                return false;
            if (BlockedByFireDevices != newBlockState.BlockedByFireDevices)
                return false;
            if (BlockedByCriterions != newBlockState.BlockedByCriterions)
                return false;
            if (BlockedByCentralNode != newBlockState.BlockedByCentralNode)
                return false;
            if (BlockedByHarmonogram != newBlockState.BlockedByHarmonogram)
                return false;
            if (BlockedByConvensionalLines != newBlockState.BlockedByConvensionalLines)
                return false;
            if (BlockedByButtons != newBlockState.BlockedByButtons)
                return false;
            if (BlockedByCentral != newBlockState.BlockedByCentral)
                return false;

            return result;
        }
    }
}
