/*
 * A users search panel with name, IP and version inputs. Each text-changed handler stores the new
 * text in its matching Selected*Text property and then raises SearchingRaised with a
 * UserSearchingType naming which field changed, so a subscriber knows which property to read. The
 * constructor binds the control to itself, empties the stored texts, and fills the title and
 * watermarks from translation lookups. Releasing the left mouse button on the border asks the
 * client singleton to refresh connected users.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calsavex.NIS.Common.Essential.Visualization.VisualElements.Users;

namespace Calsavex.NIS.Common

{
    /// <summary>
    /// Interaction logic for UsersSearchingControl.xaml
    /// </summary>
    public partial class UsersSearchingControl : UserControl
    {
        internal event EventHandler<UserSearchRaisedEventArgs> SearchingRaised;

        public string SelectedNameText { get; set; }
        public string SelectedIpText { get; set; }
        public string SelectedVersionText { get; set; }


        public UsersSearchingControl()
        {
            InitializeComponent();
            // Makes XAML bindings resolve against this control's own properties.
            this.DataContext = this;
            // Subscribers read empty strings rather than null before anything is typed.
            InitBaseFields();
            txtBlockTitle.Text = Translation.dictionary.Instance["Users"].ToUpper();
            searchIP.Watermark = Translation.Texts.IPAddress;
            searchVersion.Watermark = Translation.Texts.Version;
            seatchName.Watermark = Translation.Texts.Users;

        }
        public void InitBaseFields()
        {
            SelectedNameText   = "";
            SelectedIpText     = "";
            SelectedVersionText= "";
        }

        public void ClearSearchingResult()
        {
            // Resets only the three inputs' values; the Selected*Text properties are not touched
            // here.
            searchIP.Value = "";
            searchVersion.Value = "";
            seatchName.Value = "";
        }

		/// <summary>
		/// Event handler for searching textsboxes
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void EventedSearchingTextBoxChanged(object sender, EventArgs e)
        {
        }

		private void FireSearchingRaised(Calsavex.NIS.Common.Essential.Visualization.VisualElements.Users.UserSearchingType type)
		{
			UserSearchRaisedEventArgs args = new UserSearchRaisedEventArgs(type);

			OnSearchingRaised(args);
		}

		public void OnSearchingRaised(UserSearchRaisedEventArgs e)
		{
			// Copying to a local means an unsubscribe between the null check and the call cannot
			// leave a null delegate to invoke.
			EventHandler<UserSearchRaisedEventArgs> tmp = this.SearchingRaised;

			if (tmp != null)
			{
				tmp(this, e);
			}
		}

		/// <summary>
		/// Raises searching events for search panel.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void searchIP_TextChanged(object sender, TextChangedEventArgs e)
		{
			// The text is stored before firing so subscribers already see the new value; the cast
			// throws if the sender is not a TextBox.
			this.SelectedIpText = ((TextBox)sender).Text;

			FireSearchingRaised(Calsavex.NIS.Common.Essential.Visualization.VisualElements.Users.UserSearchingType.IP);
		}

        private void seatchName_TextChanged(object sender, TextChangedEventArgs e)
        {

            SelectedNameText = ((TextBox)sender).Text;

            FireSearchingRaised(Calsavex.NIS.Common.Essential.Visualization.VisualElements.Users.UserSearchingType.Name);
        }

        private void searchVersion_TextChanged(object sender, TextChangedEventArgs e)
        {
            SelectedVersionText = ((TextBox)sender).Text;
            FireSearchingRaised(Calsavex.NIS.Common.Essential.Visualization.VisualElements.Users.UserSearchingType.Version);

        }

        private void Border_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ClientSide.ClientSide.Instance.RefreshConnectedUsers();

        }
    }
}
