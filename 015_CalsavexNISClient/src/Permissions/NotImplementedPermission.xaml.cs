/*
 * Shows a placeholder with two translated lines for a permission page that has no real view. The
 * named overload shows the name, a dash and the translated "Not connected" text, all in upper
 * case.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Permissions
{
	/// <summary>
	/// Логика взаимодействия для NotImplementedPermission.xaml
	/// </summary>
	
	public partial class NotImplementedPermission : UserControl
	{
		public NotImplementedPermission()
		{
			InitializeComponent();
			firstLine.Text = Translation.dictionary.Instance["NOT IMPLEMENTED"];
			secondLine.Text = Translation.dictionary.Instance["CONFIGURATION"];
		}
		public NotImplementedPermission(string name)
		{
			InitializeComponent();
			firstLine.Text = (name + " - " + Translation.dictionary.Instance["Not connected"]).ToUpper();
			secondLine.Text = Translation.dictionary.Instance["CONFIGURATION"];
		}
	}
}
