/*
 * Defines a base user control for configuration pages. A hosting window reads its title, size,
 * state, resize mode and button set, and it receives the OnSave, OnCancel, OnExit and OnRefresh
 * hooks. The buttons are a bit mask in EnumButtons that subclasses return from WindowButtons, and
 * each HasX property tests one bit of it. Validation state lives in two dependency properties so
 * that XAML can bind to it. Tab visibility combines a subclass flag, the client type and an admin
 * check, and LinkToTab hands navigation to ConfigurationMenuParent, which must be assigned first.
 */
using Calsavex.NIS.Client.QUASAREN2_Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Windows;
using System.Windows.Controls;


namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// Values are distinct powers of two so they can be ORed together, for example Ok | Cancel |
    /// Save gives 7.
    /// </summary>
    public enum EnumButtons
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        Save = 4,
        Refresh = 8,
        Exit = 16
    }

    public class CfgControl : UserControl
    {
        #region Attributes

        /// <summary>
        /// Defaults to an empty string, which is the "no message" state.
        /// </summary>
        public static readonly DependencyProperty ValidationErrorProperty =
            DependencyProperty.Register(
                "ValidationError",
                typeof(string),
                typeof(CfgControl),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Registered under the name "NoValidationError" to match its CLR wrapper, with a default
        /// of true so a fresh control reports no error.
        /// </summary>
        public static readonly DependencyProperty HasValidationErrorProperty =
            DependencyProperty.Register("NoValidationError",
                typeof(bool),
                typeof(CfgControl),
                new PropertyMetadata(true));

        /// <summary>
        /// These three visibility flags are plain bools, not Visibility values, and each defaults
        /// to true.
        /// </summary>
        public static readonly DependencyProperty ButtonSaveVisibilityProperty = DependencyProperty.Register(
            "ButtonSaveVisibility",
            typeof(bool),
            typeof(CfgControl),
            new PropertyMetadata(true));

        public static readonly DependencyProperty ButtonOkVisibilityProperty = DependencyProperty.Register(
            "ButtonOkVisibility",
            typeof(bool),
            typeof(CfgControl),
            new PropertyMetadata(true));

        public static readonly DependencyProperty ButtonRefreshVisibilityProperty = DependencyProperty.Register(
            "ButtonRefreshVisibility",
            typeof(bool),
            typeof(CfgControl),
            new PropertyMetadata(true));


        /// <summary>
        /// Used only by the LinkToTab overloads, which do nothing while it is null.
        /// </summary>
        public ConfigurationMenu ConfigurationMenuParent;

        #endregion

        #region Methodes

        internal virtual void OnCancel()
        {
            // non abstract method to avoid unneccessary overrides
        }

        internal virtual void OnSave()
        {
            // non abstract method to avoid unneccessary overrides
        }

        internal virtual void OnExit()
        {
            // non abstract method to avoid unneccessary overrides
        }

        internal virtual void OnRefresh()
        {
            // non abstract method to avoid unneccessary overrides
        }

        #endregion

        #region Properties

        public object SetElement { get; set; }

        protected virtual bool ShouldBeVisible => true;

        /// <summary>
        /// Visible only when VisibilityForUserType is Visible and either ShouldBeVisible holds or
        /// the client is a browser; with the default VisibilityForUserType, a non-admin user gets
        /// Collapsed regardless of the other two.
        /// </summary>
        public Visibility TabVisibility =>
            (ShouldBeVisible || ClientInfo.AppClientType == ClientType.Browser) &&
            VisibilityForUserType == Visibility.Visible
                ? Visibility.Visible
                : Visibility.Collapsed;

        public virtual string WindowName => string.Empty;

        public virtual SizeToContent SizeToContentProperty => SizeToContent.Manual;

        public virtual WindowState SetWindowState => WindowState.Normal;

        /// <summary>
        /// default(Size) is 0 by 0.
        /// </summary>
        public virtual Size WindowSize => default(Size);

        /// <summary>
        /// Subclasses can override this to open a page to non-admin users.
        /// </summary>
        public virtual Visibility VisibilityForUserType => LoggedUser.Instance.Type == UserType.Admin
            ? Visibility.Visible
            : Visibility.Collapsed;

        public virtual ResizeMode WindowResizeMode => ResizeMode.NoResize;

        /// <summary>
        /// True whenever AppClientType is anything other than its zero value.
        /// </summary>
        public bool IsNewClient => ClientInfo.AppClientType != 0 ? true : false;

        /// <summary>
        /// This overload skips a null type, but the two-argument overload below passes t through
        /// unchecked.
        /// </summary>
        public void LinkToTab(Type t)
        {
            if (ConfigurationMenuParent != null && t != null)
                ConfigurationMenuParent.SelectSubTabItem(t);
        }

        public void LinkToTab(Type t, object selectedIndex)
        {
            if (ConfigurationMenuParent != null)
                ConfigurationMenuParent.SelectSubTabItem(t, selectedIndex);
        }

        /// <summary>
        /// With None every HasX property below is false.
        /// </summary>
        public virtual EnumButtons WindowButtons => EnumButtons.None;

        public bool HasOk => HasButton(EnumButtons.Ok);

        public bool HasCancel => HasButton(EnumButtons.Cancel);

        public bool HasSave => HasButton(EnumButtons.Save);

        /// <summary>
        /// ConfigFilters gets Refresh from the flag alone, while every other page also needs a
        /// non-zero AppClientType.
        /// </summary>
        public bool HasRefresh => this is ConfigFilters ? 
            HasButton(EnumButtons.Refresh)
            : HasButton(EnumButtons.Refresh) && ClientInfo.AppClientType != 0;

        public bool HasExit => HasButton(EnumButtons.Exit);

        private bool HasButton(EnumButtons enumButton)
        {
            // Checks that all bits of enumButton are set; with WindowButtons = Ok | Save (5), Save
            // gives 5 & 4 = 4, so true, and Cancel gives 5 & 2 = 0, so false.
            return (WindowButtons & enumButton) == enumButton;
        }

        public string ValidationError
        {
            get => (string) GetValue(ValidationErrorProperty);
            set => SetValue(ValidationErrorProperty, value);
        }

        public bool NoValidationError
        {
            get => (bool) GetValue(HasValidationErrorProperty);
            set => SetValue(HasValidationErrorProperty, value);
        }

        /// <summary>
        /// Remains null until something assigns it, so callers must check before invoking.
        /// </summary>
        internal Action CloseWindow { get; set; }

        public bool ButtonSaveVisibility
        {
            get { return (bool) GetValue(ButtonSaveVisibilityProperty); }
            set { SetValue(ButtonSaveVisibilityProperty, value); }
        }

        public bool ButtonOkVisibility
        {
            get { return (bool) GetValue(ButtonOkVisibilityProperty); }
            set { SetValue(ButtonOkVisibilityProperty, value); }
        }

        public bool ButtonRefreshVisibility
        {
            get { return (bool) GetValue(ButtonRefreshVisibilityProperty); }
            set { SetValue(ButtonRefreshVisibilityProperty, value); }
        }

        #endregion
    }
}
