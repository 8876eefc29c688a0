/*
 * A user control that carries a caption, a command and a command argument as dependency
 * properties, so each can be set or bound from XAML; the CLR properties below are thin wrappers
 * that read and write these values through GetValue and SetValue, with no logic of their own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CustomControls
{
    /// <summary>
    /// Логика взаимодействия для ButtonWithDashedBorder.xaml
    /// </summary>
    public partial class ButtonWithDashedBorder : UserControl
    {
        /// <summary>
        /// Plain PropertyMetadata gives each of the three properties a null default and no change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
            typeof(ButtonWithDashedBorder), new PropertyMetadata());

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command",
            typeof(ICommand), typeof(ButtonWithDashedBorder), new PropertyMetadata());

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            "CommandParameter", typeof(object), typeof(ButtonWithDashedBorder), new PropertyMetadata());

        public ButtonWithDashedBorder()
        {
            InitializeComponent();
        }

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }
    }
}
