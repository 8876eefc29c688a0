/*
 * A WPF tool window for picking encryption settings. The parameterless constructor fills in
 * translated captions. The two-argument constructor builds a ConfigEncryptionViewModel from the
 * connection flag and the given EncryptionBase, and makes it the DataContext. It then binds each
 * option combo box to a list and a selection on that view model. GetEncryptionSettings hands back
 * the view model's S. The password button stores a new password only when the input dialog
 * succeeds with non-blank text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common.Encryption;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// Interaction logic for ConfigEncryption.xaml
	/// </summary>
	public partial class ConfigEncryption : ToolWindowBase
	{
		/// <summary>
		/// Every caption comes from Translation.dictionary.Instance by key, so the shown text
		/// follows whatever language that dictionary holds.
		/// </summary>
		public ConfigEncryption()
		{
			InitializeComponent();
			Title = Translation.dictionary.Instance["Encryption"];
            buttonChangeKey.Content = Translation.dictionary.Instance["Password"];
            cbEncryptionMode.Title = Translation.dictionary.Instance["Mode"];
            cbSerpentEncryptionMode.Title = Translation.dictionary.Instance["Mode"];
            cbEncryptionPadding.Title = Translation.dictionary.Instance["Padding"];
            cbAesSize.Title = Translation.dictionary.Instance["Size"];
            cbAesSerpentSize.Title = Translation.dictionary.Instance["Size"];
            cbRC2Sizes.Title = Translation.dictionary.Instance["Size"];
            cbTripleDesSizes.Title = Translation.dictionary.Instance["Size"];
            cbSerpentSizes.Title = Translation.dictionary.Instance["Size"];
            cbTwofishSizes.Title = Translation.dictionary.Instance["Size"];
            cbMarsSizes.Title = Translation.dictionary.Instance["Size"];
            cbEncryptionType.Title = Translation.dictionary.Instance["Type"];
            Title = Translation.dictionary.Instance["Encryption"];
            expanderLabel.Text = Translation.dictionary.Instance["Advanced"];
            buttonCancel.Content = Translation.dictionary.Instance["Cancel"];
            buttonSave.Content = Translation.dictionary.Instance["Save"];

        }

        /// <summary>
        /// Chaining to this() loads the controls and captions before the view model is created and
        /// bound.
        /// </summary>
        public ConfigEncryption(bool ServerIsConnected,
            EncryptionBase encryption) : this()
        {

            ViewModel = new ConfigEncryptionViewModel(ServerIsConnected, this ,encryption);
			// DataContext is set before Join runs, because each binding path there is resolved
			// against this inherited data context.
			DataContext = ViewModel;
            // NComboBox takes no binding itself: its inner combo box is joined to the view model's
            // list and selection, the list first so that the selection is found in it.
            Join(cbEncryptionType, "EncryptionTypes", "SelectedEncryptionType");
            Join(cbEncryptionMode, "EncryptionModes", "SelectedEncryptionMode");
            Join(cbSerpentEncryptionMode, "SerpentEncryptionModes", "SelectedSerpentEncryptionMode");
            Join(cbEncryptionPadding, "PaddingModes", "SelectedPaddingMode");
            Join(cbAesSize, "AesSizes", "SelectedAesSize");
            Join(cbAesSerpentSize, "AesSerpentSizes", "SelectedAesSerpentSize");
            Join(cbRC2Sizes, "RC2Sizes", "SelectedRC2Size");
            Join(cbTripleDesSizes, "TripleDesSizes", "SelectedTripleDesSizesSize");
            Join(cbSerpentSizes, "SerpentSizes", "SelectedSerpentSize");
            Join(cbTwofishSizes, "TwofishSizes", "SelectedTwofishSize");
            Join(cbMarsSizes, "MarsSizes", "SelectedMarsSize");
		}

        /// <summary>
        /// SetBinding with a string path binds to the inherited DataContext. Selector.SelectedItem
        /// binds two-way by default, so a choice the user makes is written back to the view model's
        /// selected property.
        /// </summary>
        private static void Join(Controls.NComboBox box, string items, string selected)
        {
            box.comboBox.SetBinding(ItemsControl.ItemsSourceProperty, items);
            box.comboBox.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, selected);
        }

		/// <summary>
		/// Only the two-argument constructor sets this.
		/// </summary>
		ConfigEncryptionViewModel ViewModel { get; set; }

        public EncryptionBase GetEncryptionSettings()
        {
            return ViewModel.S;
        }

        private void buttonChangeKey_Click(object sender, RoutedEventArgs e)
        {
            // s starts empty and is filled by the dialog through ref. If the dialog is cancelled
            // or the text is blank or whitespace, the existing password stays unchanged.
            string s = string.Empty;
            if ((InputPasswordWindow.ShowInput(ref s)) && (!string.IsNullOrWhiteSpace(s)))
            {
                ViewModel.Password = s;
            }
        }
    }
}
