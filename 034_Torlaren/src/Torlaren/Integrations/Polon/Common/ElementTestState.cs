/*
 * Turns one 16-bit test register into fifteen flags, bits 0 to 14, each telling whether the
 * element is in test through a given kind of source. It also checks two such readings for
 * equality. The flags are fixed at construction and exposed through getters, and
 * IsTheSameTestState compares a held state against a new one. Bit 15 plays no part.
 */
using System;

namespace Torlaren.Integrations.Polon.Common
{
    [Serializable]
    public class ElementTestState : ElementActionState
    {
        /// <summary>
        /// False only when the register equals 65535, and the comparison ignores it.
        /// </summary>
        bool elementExist = false;

        bool TestModule = false;        // moduł
        bool TestLine = false;          // pętla
        bool TestLinearElement = false; // element liniowy
        bool TestZone = false;          // strefa
        bool TestControlOutput = false; // wyjście sterujące
        bool TestInputControl = false;  // wejście sterujące
        bool TestGroupOutput = false;   // grupowa odpowiedź sterująca
        bool TestAlarmWariants = false; // odpowiedź alarmowa
        bool TestFireDevice = false;    // sprzęt przeciwpożarowy
        bool TestCriterion = false;     // kryterium
        bool TestNode = false;          // węzeł centrali
        bool TestHarmonogram = false;   // harmonogram
        bool TestConvensionalLine = false;// linia konwencjonalna
        bool TestButton = false;        // przycisk
        bool TestCentral = false;        // central

        /// <summary>
        /// Matters when reading the flags, because an absent element (65535) decodes with every
        /// test flag true.
        /// </summary>
        public bool ElementExist
        {
            get { return elementExist; }
        }
        
        public bool TestedByModule
        {
            get { return TestModule; }
        }

        public bool TestedByLine
        {
            get { return TestLine; }
        }        // 0 - pętla

        public bool TestedByLinearElement
        {
            get { return TestLinearElement; }
        } // 1 - element liniowy

        public bool TestedByZone
        {
            get { return TestZone; }
        }          // 2 - strefa

        public bool TestedByInputControl
        {
            get { return TestInputControl; }
        }  // 4 - wejście sterujące

        public bool TestedByOutputControl
        {
            get { return TestControlOutput; }
        } // 3 - wyjście sterujące

        public bool TestedByOutputGroup
        {
            get { return TestGroupOutput; }
        }   // 5 - grupowa odpowiedź sterująca

        public bool TestedByAlarmWariants
        {
            get { return TestAlarmWariants; }
        } // 6 - odpowiedź alarmowa

        public bool TestedByFireDevices
        {
            get { return TestFireDevice; }
        }    // 7 - sprzęt przeciwpożarowy

        public bool TestedByCriterions
        {
            get { return TestCriterion; }
        }     // 8 - kryterium

        public bool TestedByCentralNode
        {
            get { return TestNode; }
        }          // 9 - węzeł centrali

        public bool TestedByHarmonogram
        {
            get { return TestHarmonogram; }
        }   // 10 - harmonogram

        public bool TestedByConvensionalLines
        {
            get { return TestConvensionalLine; }
        } // 11 - linia konwencjonalna

        public bool TestedByButtons
        {
            get { return TestButton; }
        }        // 12 - przyciski

        public bool TestedByCentral
        {
            get { return TestCentral; }
        }        // 13 - central

        /// <summary>
        /// Private, so outside code can create an instance only from a register value.
        /// </summary>
        private ElementTestState()
        { }

        /// <summary>
        /// Bit n sets the flag whose mask is 2 to the power n. For example, 0x0021 (bits 0 and 5)
        /// gives only TestedByModule and TestedByInputControl, and 0x4000 gives only
        /// TestedByCentral.
        /// </summary>
        public ElementTestState(ushort register)
        {
            elementExist = !(register == 65535);
            TestModule = ((register & (ushort)1) == (ushort)1);
            TestLine = ((register & (ushort)2) == (ushort)2);
            TestLinearElement = ((register & (ushort)4) == (ushort)4);
            TestZone = ((register & (ushort)8) == (ushort)8);
            TestControlOutput = ((register & (ushort)16) == (ushort)16);
            TestInputControl = ((register & (ushort)32) == (ushort)32);
            TestGroupOutput = ((register & (ushort)64) == (ushort)64);
            TestAlarmWariants = ((register & (ushort)128) == (ushort)128);
            TestFireDevice = ((register & (ushort)256) == (ushort)256);
            TestCriterion = ((register & (ushort)512) == (ushort)512);
            TestNode = ((register & (ushort)1024) == (ushort)1024);
            TestHarmonogram = ((register & (ushort)2048) == (ushort)2048);
            TestConvensionalLine = ((register & (ushort)4096) == (ushort)4096);
            TestButton = ((register & (ushort)8192) == (ushort)8192);
            TestCentral = ((register & (ushort)16384) == (ushort)16384);
        }

        /// <summary>
        /// Walks the fifteen flags and returns false on the first that differs, so 0x0002 against
        /// 0x0006 stops at TestedByLinearElement. ElementExist and bit 15 are skipped, so 0x7FFF
        /// against 0xFFFF returns true. Passing null throws NullReferenceException.
        /// </summary>
        public bool IsTheSameTestState(ElementTestState newTestedState)
        {
            // Returned unchanged when every flag matches.
            bool result = true;
            
            if (TestedByModule != newTestedState.TestedByModule)
                return false;
            if (TestedByLine != newTestedState.TestedByLine)
                return false;
            if (TestedByLinearElement != newTestedState.TestedByLinearElement)
                return false;
            if (TestedByZone != newTestedState.TestedByZone)
                return false;
            if (TestedByOutputControl != newTestedState.TestedByOutputControl)
                return false;
            if (TestedByInputControl != newTestedState.TestedByInputControl)
                return false;
            if (TestedByOutputGroup != newTestedState.TestedByOutputGroup)
                return false;
            if (TestedByAlarmWariants != newTestedState.TestedByAlarmWariants)
                return false;
            if (TestedByFireDevices != newTestedState.TestedByFireDevices)
                return false;
            if (TestedByCriterions != newTestedState.TestedByCriterions)
                return false;
            if (TestedByCentralNode != newTestedState.TestedByCentralNode)
                return false;
            if (TestedByHarmonogram != newTestedState.TestedByHarmonogram)
                return false;
            if (TestedByConvensionalLines != newTestedState.TestedByConvensionalLines)
                return false;
            if (TestedByButtons != newTestedState.TestedByButtons)
                return false;
            if (TestedByCentral != newTestedState.TestedByCentral)
                return false;

            return result;
        }
    }
}
