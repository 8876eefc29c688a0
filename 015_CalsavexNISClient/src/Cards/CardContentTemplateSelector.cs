using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Cards
{
	internal class CardContentTemplateSelector : DataTemplateSelector
	{
		/// <summary>
		/// Only ValbeBex cards have a content template. Other items get null. FindResource throws
		/// if the key is missing.
		/// </summary>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (container is FrameworkElement e)
			{
				switch (item as CardViewModelBase)
				{
					case ValbeBexCardViewModel valbeBexCard:
						return e.FindResource("ValbeBexCardContentTemplate") as DataTemplate;
					default:
						break;
				}
			}

			return null;
		}
	}
}
