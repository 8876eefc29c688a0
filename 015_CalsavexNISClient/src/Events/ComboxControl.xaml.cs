/*
 * Provides four search boxes for category, person, event type and path. Each text change stores
 * the box's text in a property and raises SearchingRaised with the matching SearchingType.
 * Subscribers read the Selected*Text properties from the sender.
 */
using Calsavex.NIS.Common.Essential.Visualization.VisualElements.NLogControl;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace Calsavex.NIS.Client.Events
{
    /// <summary>
    /// Interaction logic for EventSearchingControl.xaml
    /// </summary>
    public partial class EventSearchingControl : UserControl
    {
        /// <summary>
        /// The event arguments carry only the search type, so handlers take the text itself from
        /// the matching property.
        /// </summary>
        internal event EventHandler<SearchRaisedEventArgs> SearchingRaised;

        public List<string> LSelectedPriorities { get; set; }
        public string SelectedLogTypeText { get; set; }
        public string SelectedDevicePathText { get; set; }
        public string SelectedCardInfoText { get; set; }
        public string SelectedCategoryText { get; set; }


        public EventSearchingControl()
        {
            InitializeComponent();
            // Makes the control its own binding source, so XAML bindings resolve against the
            // properties above.
            DataContext = this;

            InitBaseFields();
        }
        /// <summary>
        /// Resets the stored texts and box values, then sets each box's translated watermark and a
        /// font size of 15. SelectedCategoryText is not reset here.
        /// </summary>
        public void InitBaseFields()
        {
            SelectedLogTypeText = "";
            SelectedDevicePathText = "";
            SelectedCardInfoText = "";
            searchCategory.Value = "";
            searchCategory.Watermark = Translation.Texts.Category;
            searchPerson.Value = "";
            searchPerson.Watermark = Translation.Texts.Persons;
            searchLogType.Value = "";
            searchLogType.Watermark = Translation.Texts.EventType;
            seatchDevicePath.Value = "";
            seatchDevicePath.Watermark = Translation.Texts.Path;
            seatchDevicePath.FontSizeText = 15;
            searchCategory.FontSizeText = 15;
            searchLogType.FontSizeText = 15;
            searchPerson.FontSizeText = 15;
        }

        /// <summary>
        /// Clears only the box values; watermarks, font sizes and the stored properties are left as
        /// they are.
        /// </summary>
        public void ClearFields()
        {
            searchPerson.Value = "";
            searchCategory.Value = "";
            searchLogType.Value = "";
            seatchDevicePath.Value = "";
        }

        private void FireSearchingRaised(SearchingType type)
        {
            SearchRaisedEventArgs args = new SearchRaisedEventArgs(type);
            OnSearchingRaised(args);
        }

        public void OnSearchingRaised(SearchRaisedEventArgs e)
        {
            // The local copy means a handler removed after the null check cannot leave a null
            // delegate to invoke.
            var handler = SearchingRaised;
            handler?.Invoke(this, e);
        }

        private void searchLogType_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The cast assumes the sender is a TextBox and throws InvalidCastException for any
            // other control.
            SelectedLogTypeText = ((TextBox)sender).Text;
            FireSearchingRaised(SearchingType.LOG_TYPE);
        }

        private void seatchDevicePath_TextChanged(object sender, TextChangedEventArgs e)
        {
            SelectedDevicePathText = ((TextBox)sender).Text;
            FireSearchingRaised(SearchingType.DATE_PATH);
        }

        private void searchPerson_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The person box fills SelectedCardInfoText, not a property named after persons.
            SelectedCardInfoText = ((TextBox)sender).Text;
            FireSearchingRaised(SearchingType.PERSONS);
        }

        private void searchCategory_TextChanged(object sender, TextChangedEventArgs e)
        {
            SelectedCategoryText = ((TextBox)sender).Text;
            FireSearchingRaised(SearchingType.CATEGORY);
        }
    }
}
