/*
 * Holds the bindable display state of one indexed item: selection, two flags, time text and a
 * trigger description that builds up line by line. Every setter goes through SetProperty so that
 * bound views get change notices. Clone copies all of this state into a new instance with the same
 * Index.
 */
using System;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client
{
    public class ItemDescription : BindableBase
    {
        public ItemDescription(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        private bool _hasTrigger;
        public bool HasTrigger
        {
            get { return _hasTrigger; }
            set
            {
                SetProperty(ref _hasTrigger, value);
            }
        }

        private bool _isNotInComplete;
        public bool IsNotInComplete
        {
            get { return _isNotInComplete; }
            set
            {
                SetProperty(ref _isNotInComplete, value);
            }
        }

        private string _triggersDescription;

        public string TriggersDescription
        {
            get { return _triggersDescription; }
            set
            {
                // A non-empty value is appended on a new line when text is already stored, so
                // setting "A" and then "B" gives "A\nB". A null or empty value replaces the text
                // instead.
                var temp = value;
                if (!string.IsNullOrEmpty(_triggersDescription) && !string.IsNullOrEmpty(temp))
                {
                    temp = _triggersDescription + "\n" + temp;
                }
                SetProperty(ref _triggersDescription, temp);
            }
        }

        public void ClearTriggersDescription()
        {
            // Writes the field directly, so no change notice is raised, and the next set starts a
            // fresh description.
            _triggersDescription = string.Empty;
        }
        
        private string _textTime;

        public string TextTime
        {
            get { return _textTime; }
            set { SetProperty(ref _textTime, value); }
        }

        public override string ToString()
        {
            return null;
        }

        public ItemDescription Clone()
        {
            // The new instance's description field starts empty, so the appending setter copies
            // the text unchanged.
            return new ItemDescription(Index)
            {
                IsSelected = _isSelected,
                HasTrigger = _hasTrigger,
                IsNotInComplete = _isNotInComplete,
                TriggersDescription = _triggersDescription,
                TextTime = _textTime
            };
        }
    }
}
