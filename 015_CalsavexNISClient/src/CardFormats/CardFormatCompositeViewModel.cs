/*
 * Adapts one CompositeCardFormat for binding: the constructor wraps each ValbeBexCardFormat found
 * in Composite.Formats in its own view model and preselects the first, while Name reads and writes
 * the composite directly, so edits land on the shared model object. HasError and IsEnabled are
 * plain flags held here and raised through SetProperty.
 */
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.CardFormats;

namespace Calsavex.NIS.Client.CardFormats
{
    class CardFormatCompositeViewModel : ViewModelBase
    {
        private bool _hasError;
        private bool _isEnabled;

        private CardFormatViewModelBase _selectedCardFormat;

        public CardFormatCompositeViewModel(CompositeCardFormat composite)
        {
            this.IsEnabled = true;
            this.Composite = composite;
            this.CardFormats = new List<CardFormatViewModelBase>();

            // Only ValbeBexCardFormat entries get a view model. Other format types stay in
            // Composite.Formats but are not listed, so CardFormats may be shorter or empty.
            foreach (ICardFormat cardFormat in this.Composite.Formats)
            {
                if (cardFormat is ValbeBexCardFormat)
                    this.CardFormats.Add(new ValbeBexCardFormatViewModel((ValbeBexCardFormat)cardFormat));
            }

            // FirstOrDefault leaves SelectedCardFormat null when no ValbeBex entry exists, so
            // consumers must handle an empty selection.
            this.SelectedCardFormat = this.CardFormats.FirstOrDefault();
        }

        public string Name
        {
            get { return this.Composite.Name; }
            set
            {
                // The comparison stops a notification when the same name is assigned again; a real
                // change is written into the composite first, so listeners reading Name see the
                // new value.
                if (this.Composite.Name != value)
                {
                    this.Composite.Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        public bool HasError
        {
            get { return this._hasError; }
            set { this.SetProperty(ref this._hasError, value, "HasError"); }
        }

        public CompositeCardFormat Composite { get; private set; }
        public List<CardFormatViewModelBase> CardFormats { get; private set; }

        public CardFormatViewModelBase SelectedCardFormat
        {
            get { return this._selectedCardFormat; }
            set
            {
                this._selectedCardFormat = value;
            }
        }

        /// <summary>
        /// Computed on each read from Composite.Id and never raises a change notification.
        /// </summary>
        public bool IsEditable
        {
            get { return this.Composite.Id != 304L && this.Composite.Id != 305L; }
        }

        public bool IsEnabled
        {
            get { return this._isEnabled; }
            set { this.SetProperty(ref this._isEnabled, value, "IsEnabled"); }
        }
    }
}
