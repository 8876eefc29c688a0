/*
 * Templated control that raises one Spin event telling which of its two template buttons was
 * clicked. OnApplyTemplate looks up the parts named PART_IncrementButton and PART_DecrementButton,
 * and the private button setters move the Click handler from the old button to the new one.
 * ValidSpinDirection is a flags value that defaults to both directions. It enables or disables
 * each button, and it also filters OnSpin, so a disallowed direction raises no event. Changes to
 * it go through the static callback to OnValidSpinDirectionChanged, which re-runs SetupButtons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// The declared part names match the constants below. The control works without either part,
    /// because every use of a button checks for null first.
    /// </summary>
    [TemplatePart(Name = PartIncrementButton, Type = typeof(ButtonBase))]
    [TemplatePart(Name = PartDecrementButton, Type = typeof(ButtonBase))]
    public class SpinButton : ContentControl
    {
        /// <summary>
        /// Ключ для кнопки увеличения
        /// </summary>
        private const string PartIncrementButton = "PART_IncrementButton";

        /// <summary>
        /// Ключ для кнопки уменьшения
        /// </summary>
        private const string PartDecrementButton = "PART_DecrementButton";

        /// <summary>
        /// Расширенное свойство, определяющее доступные спиннер-направления
        /// </summary>
        public static DependencyProperty ValidSpinDirectionProperty;

        /// <summary>
        /// Кнопка увеличения значений
        /// </summary>
        private ButtonBase incrementButton = null;

        /// <summary>
        /// Кнопка уменьшения значений
        /// </summary>
        private ButtonBase decrementButton = null;

        /// <summary>
        /// Статический конструктор
        /// </summary>
        static SpinButton()
        {
            // The default value allows both directions. The callback routes each change to the
            // instance's virtual OnValidSpinDirectionChanged.
            ValidSpinDirectionProperty = DependencyProperty.Register("ValidSpinDirection", typeof(ValidSpinDirections),
                typeof(SpinButton), new FrameworkPropertyMetadata(ValidSpinDirections.Increment | ValidSpinDirections.Decrement,
                    new PropertyChangedCallback(ValidSpinDirectionChanged)));
            // Makes WPF look up a default style keyed by the SpinButton type, which supplies the
            // template and its parts.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SpinButton), new FrameworkPropertyMetadata(typeof(SpinButton)));
        }

        /// <summary>
        /// Доступные спиннер-направления
        /// </summary>
        public ValidSpinDirections ValidSpinDirection
        {
            get { return (ValidSpinDirections)GetValue(ValidSpinDirectionProperty); }
            set { SetValue(ValidSpinDirectionProperty, value); }
        }

        #region events

        /// <summary>
        /// Событие нажатия кнопки увеличения или уменьшения
        /// </summary>
        public event EventHandler<SpinEventArgs> Spin;

        #endregion

        #region props

        /// <summary>
        /// Кнопка увеличения значений
        /// </summary>
        private ButtonBase IncrementButton
        {
            get
            {
                return this.incrementButton;
            }
            set
            {
                // The handler is removed from the previous button first, so re-applying the
                // template leaves no handlers on discarded buttons.
                if (this.incrementButton != null)
                    this.incrementButton.Click -= OnButtonClick;

                this.incrementButton = value;

                if (this.incrementButton != null)
                    this.IncrementButton.Click += OnButtonClick;
            }
        }

        /// <summary>
        /// Кнопка уменьшения значений
        /// </summary>
        private ButtonBase DecrementButton
        {
            get
            {
                return this.decrementButton;
            }
            set
            {
                if (this.decrementButton != null)
                    this.decrementButton.Click -= OnButtonClick;

                this.decrementButton = value;
                if (this.decrementButton != null)
                    this.decrementButton.Click += OnButtonClick;
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// При применении шаблона
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // as yields null when the part is missing or is not a ButtonBase, and the setters
            // accept null.
            this.IncrementButton = this.GetTemplateChild(PartIncrementButton) as ButtonBase;
            this.DecrementButton = this.GetTemplateChild(PartDecrementButton) as ButtonBase;
            // Called after both buttons are assigned, so their enabled state matches the current
            // ValidSpinDirection.
            SetupButtons();
        }

        /// <summary>
        /// Происходит при нажатии на кнопку увеличения или уменьшения
        /// </summary>
        /// <param name="e">Аргументы события</param>
        protected virtual void OnSpin(SpinEventArgs e)
        {
            // Maps the click direction to its flag. With ValidSpinDirection set to Increment only,
            // a decrement gives Increment & Decrement = 0, which is not Decrement, so no event is
            // raised. With no subscribers, nothing happens either.
            ValidSpinDirections requiredDirection = (e.Direction == SpinDirection.Increment) ? ValidSpinDirections.Increment : ValidSpinDirections.Decrement;
            if ((this.ValidSpinDirection & requiredDirection) == requiredDirection)
                this.Spin?.Invoke(this, e);
        }

        /// <summary>
        /// При изменении общего направления
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected virtual void OnValidSpinDirectionChanged(ValidSpinDirections oldValue, ValidSpinDirections newValue)
        {
            SetupButtons();
        }

        /// <summary>
        /// Выполняет настройку кнопок
        /// </summary>
        private void SetupButtons()
        {
            // Each button is enabled only when its own flag is set, and a missing button is
            // skipped.
            if (this.IncrementButton != null)
                this.IncrementButton.IsEnabled = ((this.ValidSpinDirection & ValidSpinDirections.Increment) == ValidSpinDirections.Increment);
            if (this.DecrementButton != null)
                this.DecrementButton.IsEnabled = ((this.ValidSpinDirection & ValidSpinDirections.Decrement) == ValidSpinDirections.Decrement);
        }

        /// <summary>
        /// При нажатии на кнопку увеличения или уменьшения
        /// </summary>
        /// <param name="sender">Кнопка</param>
        /// <param name="e">Аргументы события</param>
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // Any sender other than the current increment button is treated as a decrement.
            var direction = ((sender == IncrementButton) ? SpinDirection.Increment : SpinDirection.Decrement);
            OnSpin(new SpinEventArgs(direction));
        }

        /// <summary>
        /// При изменении свойства
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ValidSpinDirectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because this callback is registered only for the SpinButton owner
            // type.
            var source = (SpinButton)d;
            var oldValue = (ValidSpinDirections)e.OldValue;
            var newValue = (ValidSpinDirections)e.NewValue;
            source.OnValidSpinDirectionChanged(oldValue, newValue);
        }

        #endregion
    }
}
