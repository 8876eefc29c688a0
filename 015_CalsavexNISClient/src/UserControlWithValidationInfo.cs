/*
 * Gives derived user controls a bindable hasError flag and shared IP and port checks. setBinding
 * ties the flag to a text box's validation errors. Every flag change calls one static hook. The
 * checks show a translated message box and return false on bad input.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;
using System;
using CustomControls;
using System.Windows.Controls;
using Calsavex.NIS.Client.Converters;
using Translation;

namespace Calsavex.NIS.Client
{
    public class UserControlWithValidationInfo : UserControlWithNotifyPropChanged
    {
        /// <summary>
        /// Defaults to false, and the change callback runs only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty hasErrorProperty =
          DependencyProperty.Register("hasError", typeof(bool), typeof(UserControlWithValidationInfo),
               new FrameworkPropertyMetadata(false, OnErrorPropertyChanged));

        public bool hasError
        {
            get { return (bool)GetValue(hasErrorProperty); }
            set { SetValue(hasErrorProperty, value); }
        }
        public UserControlWithValidationInfo() : base()
        {
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.HighQuality);
        }

        private static void OnErrorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if(OnValidationPropertyChanged != null) OnValidationPropertyChanged();
        }

        /// <summary>
        /// Because this is static, all instances share one hook, and any instance's hasError change
        /// invokes it. When it is null, nothing is called.
        /// </summary>
        internal static Action OnValidationPropertyChanged;

        protected virtual void setBinding(NTextBox control)
        {
            Binding myBinding = new Binding();
            myBinding.Source = control.textBox_Value;
            // Reads the current item of the text box's Validation.Errors, which is empty while the
            // box is valid. The converter turns that into the bool for hasError.
            myBinding.Path = new PropertyPath("(Validation.Errors).CurrentItem");
            myBinding.Converter = new ValidationErrorToBool();

            BindingOperations.SetBinding(this, hasErrorProperty, myBinding);
        }
        protected virtual bool validateIpPort(string sIP, string sPort)
        {
            if (!validateAddressIP(sIP))
            {
                return false;
            }

            int iPort;
            // The IP is checked first, so a bad address shows only the address message. The port
            // only has to parse as an int here.
            if (!int.TryParse(sPort, out iPort))
            {
                MessageWindow.Show(dictionary.Instance["Enter the correct port number"],
                                       MessageBoxButton.OK,
                                       MessageBoxImage.None);
                return false;
            }

            return true;

        }
        protected virtual bool validateAddressIP(string IP)
        {
            Regex matchIp = new Regex("^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!matchIp.Match(IP).Success)
            {
                MessageWindow.Show(dictionary.Instance["Enter the correct IP address"],
                                           MessageBoxButton.OK,
                                           MessageBoxImage.None);
                return false;
            }
            return true;
        }

    }
}
