/*
 * Holds the display flags of one cell in the card-layout diagram, each raising change notification
 * through SetProperty so bound visuals update.
 */
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.CardFormats
{
    public class ValbeBexBit : BindableBase
    {
        private bool isIgnore;
        private bool isVisible;
        private bool isStartBit;
        private bool isStopBit;
        /// <summary>
        /// ValbeBexCardFormatViewModel sets IsEvenBitN on the cell at index ParityBitNPos - 1;
        /// several flags may be true on one cell at once.
        /// </summary>
        private bool isEvenBit1;
        private bool isEvenBit2;
        private bool isEvenBit3;
        
        public ValbeBexBit() 
        {
            // Cells start visible and unmarked; the owning view model hides those beyond the total
            // length.
            isVisible = true;
        }
        
        public bool IsIgnore
        {
            get { return isIgnore; }
            set { SetProperty(ref isIgnore, value); }
        }
        
        public bool IsVisible
        {
            get { return isVisible; }
            set { SetProperty(ref isVisible, value); }
        }
        
        public bool IsStartBit
        {
            get { return isStartBit; }
            set { SetProperty(ref isStartBit, value); }
        }
        
        public bool IsStopBit
        {
            get { return isStopBit; }
            set { SetProperty(ref isStopBit, value); }
        }
        
        public bool IsEvenBit1
        {
            get { return isEvenBit1; }
            set { SetProperty(ref isEvenBit1, value); }
        }
        
        public bool IsEvenBit2
        {
            get { return isEvenBit2; }
            set { SetProperty(ref isEvenBit2, value); }
        }
        
        public bool IsEvenBit3
        {
            get { return isEvenBit3; }
            set { SetProperty(ref isEvenBit3, value); }
        }
    }
}
