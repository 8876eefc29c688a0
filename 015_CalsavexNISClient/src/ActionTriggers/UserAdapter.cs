/*
 * Wraps a User as a WPF dependency object, copying its Id and Login once at construction and
 * adding bindable checked and enabled flags.
 */
using DorsaTor.Essential;
using System.Windows;

namespace Calsavex.NIS.Client.ActionTriggers
{
	internal class UserAdapter : DependencyObject
	{
		/// <summary>
		/// Each new adapter starts unchecked (false).
		/// </summary>
		public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
			nameof(IsChecked), typeof(bool?), typeof(UserAdapter), new PropertyMetadata(false));

		/// <summary>
		/// Each new adapter starts enabled (true); the type is nullable, so null can also be
		/// stored.
		/// </summary>
		public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
			nameof(IsEnabled), typeof(bool?), typeof(UserAdapter), new PropertyMetadata(true));

		public long Id { get; private set; }

		public string Name { get; private set; }

		public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }

		public bool? IsEnabled { get => (bool?)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }

		public UserAdapter(User user)
		{
			Id = user.Id;
			// Name holds the user's Login.
			Name = user.Login;
		}
	}
}
