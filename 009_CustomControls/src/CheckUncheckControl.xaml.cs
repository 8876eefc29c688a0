/*
 * Two left-button-release handlers turn clicks into check and uncheck actions for the control's
 * owner. Each handler first raises the matching Check or Uncheck event, and only when nobody
 * subscribes to it does it fall back to executing CheckCommand or UncheckCommand. Both commands
 * share one CommandParameter. The event path and the command path never both run for the same
 * click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CustomControls
{
    /// <summary>
    /// Логика взаимодействия для CheckUncheckControl.xaml
    /// </summary>
    public partial class CheckUncheckControl : UserControl
    {
        /// <summary>
        /// Defaults to null, so an unbound command leaves the command path doing nothing.
        /// </summary>
        public static readonly DependencyProperty CheckCommandProperty = DependencyProperty.Register("CheckCommand",
            typeof(ICommand), typeof(CheckUncheckControl), new PropertyMetadata());

        public static readonly DependencyProperty UncheckCommandProperty = DependencyProperty.Register("UncheckCommand",
            typeof(ICommand), typeof(CheckUncheckControl), new PropertyMetadata());

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            "CommandParameter", typeof(object), typeof(CheckUncheckControl), new PropertyMetadata());

        public CheckUncheckControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Событие проверки
        /// </summary>
        public event EventHandler Check;

        /// <summary>
        /// Событие отмены проверки
        /// </summary>
        public event EventHandler Uncheck;

        /// <summary>
        /// Команда проверки
        /// </summary>
        public ICommand CheckCommand
        {
            get => (ICommand) GetValue(CheckCommandProperty);
            set => SetValue(CheckCommandProperty, value);
        }

        /// <summary>
        /// Команда отмены проверки
        /// </summary>
        public ICommand UncheckCommand
        {
            get => (ICommand) GetValue(UncheckCommandProperty);
            set => SetValue(UncheckCommandProperty, value);
        }

        /// <summary>
        /// Параметр для команды проверки и отмены проверки
        /// </summary>
        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Обработчик клика по картинки "Отметить"
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void ImageCheck_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Запуск события
            var handler = Check;
            // The delegate is copied into a local before the null test so the invoked list cannot
            // change in between; any subscriber wins, and the return skips CheckCommand entirely.
            if (handler != null)
            {
                handler.Invoke(this, EventArgs.Empty);
                return;
            }

            // Запуск команды
            if (CheckCommand != null)
            {
                // With no CommandParameter set, the control passes itself, so the command always
                // gets a non-null argument; binding CommandParameter to 5 makes Execute receive 5.
                var param =
                    CommandParameter != null ? CommandParameter : this;
                CheckCommand.Execute(param);
            }
        }

        /// <summary>
        /// Обработчик клика по картинки "Снять отметку"
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void ImageUncheck_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Запуск события
            var handler = Uncheck;
            // Same precedence as the check handler: any Uncheck subscriber suppresses
            // UncheckCommand.
            if (handler != null)
            {
                handler.Invoke(this, EventArgs.Empty);
                return;
            }

            // Запуск команды
            if (UncheckCommand != null)
            {
                // Uses the same shared CommandParameter as CheckCommand, falling back to this
                // control when it is null.
                var param =
                    CommandParameter != null ? CommandParameter : this;
                UncheckCommand.Execute(param);
            }
        }
    }
}
