/*
 * Builds the 40 ValbeBexBit cells once from the wrapped ValbeBexCardFormat and then updates them
 * in place. TotalBits, ValidBits and the three parity positions read and write DataCardFormat
 * directly, and each setter moves the matching cell marks before calling RefreshValidBits.
 * RefreshValidBits spreads the ignored cells and, when the counts fit, recomputes StackWidth and
 * the three description heights, while ParityBit3Pos also drives CanvasHeight. Parity positions
 * are 1-based and 0 means unused.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Calsavex.NIS.Common.CardFormats;

namespace Calsavex.NIS.Client.CardFormats
{
    /// <summary>
    /// Edits a ValbeBex card layout and keeps a 40-cell diagram in step with it: visible cells,
    /// start and stop marks, parity marks and ignored cells.
    /// </summary>
    class ValbeBexCardFormatViewModel : CardFormatViewModelBase
    {
        private int stackWidth;
        private int canvasHeight;
        private int descHeightBit1;
        private int descHeightBit2;
        private int descHeightBit3;
        /// <summary>
        /// Description heights handed out by rank in RefreshDescHeight: the rightmost parity
        /// position gets 15, the next 28, the leftmost 45.
        /// </summary>
        private static int[] descHBit = new int[] { 15, 28, 45 };

        public ValbeBexCardFormatViewModel(ValbeBexCardFormat dataCardFormat)
        {
            // DataCardFormat must be set before CreateBits, which reads TotalBits and the parity
            // positions, and Bits must exist before the refresh calls. RefreshBits(0) also resets
            // the stored ValidBits to TotalBits - 2 and may pull parity positions back inside
            // TotalBits.
            DataCardFormat = dataCardFormat;
            Bits = CreateBits();
            RefreshCanvasHeight();
            SetDefaultHeight();
            HasError = false;
            RefreshBits(0);
            RefreshValidBits();
        }

        public ValbeBexCardFormat DataCardFormat { get; private set; }

        public override string Name
        {
            // Returns a fixed string regardless of the wrapped data.
            get { return "KDH"; }
        }
        
        public ObservableCollection<ValbeBexBit> Bits { get; private set; }

        /// <summary>
        /// Requires TotalBits between 1 and 40 and parity positions no higher than 40. Example:
        /// TotalBits 26, ParityBit1 1 and ParityBit2 26 show cells 0 to 25, mark cell 0 as start
        /// and parity 1, and mark cell 25 as stop and parity 2.
        /// </summary>
        private ObservableCollection<ValbeBexBit> CreateBits()
        {
            const int maxBits = 40;
            var bits = new List<ValbeBexBit>();
            for (int i = 0; i < maxBits; i++)
            {
                bits.Add(new ValbeBexBit());
                if (i > (TotalBits - 1))
                {
                    bits[i].IsVisible = false;
                }
            }
            bits[0].IsStartBit = true;
            bits[TotalBits - 1].IsStopBit = true;
            if (ParityBit1Pos > 0)
            {
                bits[ParityBit1Pos - 1].IsEvenBit1 = true;
            }
            
            if (ParityBit2Pos > 0)
            {
                bits[ParityBit2Pos - 1].IsEvenBit2 = true;
            }
            
            if (ParityBit3Pos > 0)
            {
                bits[ParityBit3Pos - 1].IsEvenBit3 = true;
            }
            
            return new ObservableCollection<ValbeBexBit>(bits);
        }
        
        public int TotalBits
        {
            get { return DataCardFormat.TotalBits; }
            set
            {
                // Difference is old minus new, so a positive value means the card got shorter.
                var difference = DataCardFormat.TotalBits - value;
                DataCardFormat.TotalBits = value;

                OnPropertyChanged("TotalBits");
                RefreshBits(difference);
            }
        }
        
        private void RefreshBits(int difference)
        {
            
            if (Bits != null)
            {
                // Shrink example, 26 to 25: cells from index 25 are hidden, cell 24 becomes the
                // stop, and cell 25 loses its stop mark.
                if (difference > 0) //На графике следует убрать биты.
                {
                    for (int i = TotalBits; i < Bits.Count; i++)
                    {
                        Bits[i].IsVisible = false;
                    }
                    Bits[TotalBits - 1].IsStopBit = true;
                    Bits[TotalBits].IsStopBit = false;
                }
                else if (difference < 0)
                {
                    // Grow example, 24 to 26 (difference -2): i runs 24 and 25, each step moves
                    // the stop mark forward and shows the cell, ending with the stop on cell 25.
                    for (int i = difference + TotalBits; i < TotalBits; i++)
                    {
                        Bits[i - 1].IsStopBit = false;
                        Bits[i].IsVisible = true;
                        if (i == TotalBits - 1) Bits[i].IsStopBit = true;
                    }
                }
            }
            // Any length change resets ValidBits to two fewer than the total; the ValidBits setter
            // then recomputes ignored cells.
            ValidBits = TotalBits - 2;
            // Out-of-range parity positions are clamped through their setters, so marks move too:
            // bit 1 goes to the first cell, bit 2 to the last cell, and bit 3 is removed.
            if (ParityBit1Pos > TotalBits)
            {
                ParityBit1Pos = 1;
            }
            
            if (ParityBit2Pos > TotalBits)
            {
                ParityBit2Pos = TotalBits;
            }
            
            if (ParityBit3Pos > TotalBits)
            {
                ParityBit3Pos = 0;
            }
            
            RefreshValidBits();
        }
        
        public int ValidBits
        {
            get { return DataCardFormat.ValidBits; }
            set
            {
                DataCardFormat.ValidBits = value;
                // RefreshValidBits may set ValidBits again when the count is too large; that
                // nested call then finds an excess of zero.
                OnPropertyChanged("ValidBits");
                RefreshValidBits();
            }
        }
        
        private void RefreshValidBits()
        {
            int evenBits = EvenBits();

            // Example: TotalBits 26, ValidBits 20 and parity at 1 and 26 give an excess of 4. The
            // walk skips cell 0 (parity), ignores cells 1 to 4, and clears IsIgnore on every later
            // cell, hidden ones included.
            int excess = TotalBits - ValidBits - evenBits;
            if (excess >= 0)
            {
                foreach (var bit in Bits)
                {
                    if (excess > 0)
                    {
                        // Parity cells keep their IsIgnore value while excess remains, since the
                        // parity setters already marked them.
                        if (bit.IsEvenBit1 == false && bit.IsEvenBit2 == false && bit.IsEvenBit3 == false)
                        {
                            bit.IsIgnore = true;
                            excess = excess - 1;
                        }
                    }
                    else bit.IsIgnore = false;
                }
                RefreshStackWidth();
                RefreshDescHeight();
            }
            else { ValidBits = TotalBits - evenBits; }
        }
        
        public int ParityBit1Pos
        {
            get { return DataCardFormat.ParityBit1; }
            set
            {
                // Clears the marks on the old cell before marking the new one; a value of 0 only
                // clears.
                if (DataCardFormat.ParityBit1 > 0)
                {
                    Bits[DataCardFormat.ParityBit1 - 1].IsEvenBit1 = false;
                    Bits[DataCardFormat.ParityBit1 - 1].IsIgnore = false;
                }
                DataCardFormat.ParityBit1 = value;
                if (value > 0)
                {
                    Bits[value - 1].IsEvenBit1 = true;
                    Bits[value - 1].IsIgnore = true;
                }
                OnPropertyChanged("ParityBit1Pos");
                RefreshValidBits();
            }
        }
        
        public int ParityBit2Pos
        {
            get { return DataCardFormat.ParityBit2; }
            set
            {
                if (DataCardFormat.ParityBit2 > 0)
                {
                    Bits[DataCardFormat.ParityBit2 - 1].IsEvenBit2 = false;
                    Bits[DataCardFormat.ParityBit2 - 1].IsIgnore = false;
                }
                DataCardFormat.ParityBit2 = value;
                if (value > 0)
                {
                    Bits[value - 1].IsEvenBit2 = true;
                    Bits[value - 1].IsIgnore = true;
                }
                OnPropertyChanged("ParityBit2Pos");
                RefreshValidBits();
            }
        }
        
        public int ParityBit3Pos
        {
            get { return DataCardFormat.ParityBit3; }
            set
            {
                if (DataCardFormat.ParityBit3 > 0)
                {
                    Bits[DataCardFormat.ParityBit3 - 1].IsEvenBit3 = false;
                    Bits[DataCardFormat.ParityBit3 - 1].IsIgnore = false;
                }
                DataCardFormat.ParityBit3 = value;
                if (value > 0)
                {
                    Bits[value - 1].IsEvenBit3 = true;
                    Bits[value - 1].IsIgnore = true;
                }
                OnPropertyChanged("ParityBit3Pos");
                RefreshValidBits();
                // Only parity bit 3 changes the canvas height, since its presence needs the taller
                // 120 layout.
                RefreshCanvasHeight();
            }
        }
        
        /// <summary>
        /// Counts distinct non-zero positions, but a position shared by bits 2 and 3 counts for
        /// neither; positions 1, 26 and 26 yield 1.
        /// </summary>
        private int EvenBits()
        {
            var evenBits = 0;
            if (ParityBit1Pos > 0)
            {
                evenBits++;
            }
            if (ParityBit2Pos > 0 && ParityBit2Pos != ParityBit1Pos && ParityBit2Pos != ParityBit3Pos)
            {
                evenBits++;
            }
            if (ParityBit3Pos > 0 && ParityBit3Pos != ParityBit1Pos && ParityBit3Pos != ParityBit2Pos)
            {
                evenBits++;
            }
            return evenBits;
        }
        
        public int StackWidth
        {
            get { return stackWidth; }
            set
            {
                SetProperty(ref stackWidth, value);
            }
        }
        
        private void RefreshStackWidth()
        {
            const int coeff = 15;
            const int lastScheme = 3;
            const int frameSide = 115;

            // A parity bit among the last three cells widens the stack, checked in the order bit
            // 2, bit 1, bit 3. Example: TotalBits 26 and ParityBit2 26 give 15 * 26 + 115 = 505;
            // with no parity bit past cell 23 the width is 15 * 26 + 67 = 457.
            var maxBit = TotalBits - lastScheme;

            if (ParityBit2Pos > maxBit)
            {
                StackWidth = coeff * ParityBit2Pos + frameSide;
            }
            else if (ParityBit1Pos > maxBit)
            {
                StackWidth = coeff * ParityBit1Pos + frameSide;
            }
            else if (ParityBit3Pos > maxBit)
            {
                StackWidth = coeff * ParityBit3Pos + frameSide;
            }
            else { StackWidth = coeff * TotalBits + 67; }
        }

        public int CanvasHeight
        {
            get { return canvasHeight; }
            set
            {
                    SetProperty(ref canvasHeight, value);
            }
        }
        
        private void RefreshCanvasHeight()
        {
            if (ParityBit3Pos > 0)
            {
                CanvasHeight = 120;
            }
            else { CanvasHeight = 100; }
        }
        
        private void RefreshDescHeight()
        {
            var bitsPos = new List<Tuple<int, int>>();
            bitsPos.Add(new Tuple<int, int>(1, ParityBit1Pos));
            bitsPos.Add(new Tuple<int, int>(2, ParityBit2Pos));
            bitsPos.Add(new Tuple<int, int>(3, ParityBit3Pos));
            // Sorts by position, highest first; List.Sort is unstable, so equal positions may take
            // either height. Example: positions 1, 26 and 0 give bit 2 height 15, bit 1 height 28
            // and bit 3 height 45.
            bitsPos.Sort((x, y) => y.Item2.CompareTo(x.Item2));
            for (int i = 0; i < bitsPos.Count; i++)
            {
                if (bitsPos[i].Item1 == 1)
                {
                    DescHeightBit1 = descHBit[i];
                }
                else if (bitsPos[i].Item1 == 2)
                {
                    DescHeightBit2 = descHBit[i];
                }
                else if (bitsPos[i].Item1 == 3)
                {
                    DescHeightBit3 = descHBit[i];
                }
            }
        }

        public int DescHeightBit1
        {
            get { return descHeightBit1; }
            set
            {
                SetProperty(ref descHeightBit1, value);
            }
        }
        

        public int DescHeightBit2
        {
            get { return descHeightBit2; }
            set
            {
                SetProperty(ref descHeightBit2, value);
            }
        }
        

        public int DescHeightBit3
        {
            get { return descHeightBit3; }
            set
            {
                SetProperty(ref descHeightBit3, value);
            }
        }
        

        /// <summary>
        /// Writes the backing fields directly, so no change notification is raised; the values
        /// match the ranking RefreshDescHeight gives when parity 2 lies right of parity 1 and
        /// parity 3 is unused.
        /// </summary>
        public void SetDefaultHeight()
        {
            descHeightBit1 = descHBit[1];
            descHeightBit2 = descHBit[0];
            descHeightBit3 = descHBit[2];
        }

        private bool _hasError;
        public override bool HasError
        {
            get { return _hasError; }
            set
            {
                SetProperty(ref _hasError, value);
            }
        }
    }
}
