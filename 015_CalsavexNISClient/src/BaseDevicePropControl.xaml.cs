/*
 * Shows and edits the name of any AppObject. The name box gets the object as its DataContext. The
 * _AppObject setter enables the name box only for ASSA controllers and Polon 6000 elements; for
 * other types it leaves the box's existing enabled state as it is. SetBindingProperty lets callers
 * bind a control's dependency property to a property of this control.
 */
using Calsavex.NIS.Client.CustomValidation;
using CustomControls;
using Calsavex.NIS.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Client
{
    public partial class BaseDevicePropControl : UserControlWithNotifyPropChanged
    {
        AppObject appObject = null;
        public BaseDevicePropControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];

        }

        public BaseDevicePropControl(AppObject appObject) : this()
        {
            this._AppObject = appObject;
        }

        /// <summary>
        /// Source is this control, not its DataContext, so the path must name a property of
        /// BaseDevicePropControl. OneWay means nothing flows back from the target.
        /// </summary>
        public void SetBindingProperty(UserControl control, string property, DependencyProperty dp)
        {
            Binding binding = new Binding()
            {
                Path = new PropertyPath(property),
                Mode = BindingMode.OneWay,
                Source = this
            };
            BindingOperations.SetBinding(control, dp, binding);
        }
        #region new

        /// <summary>
        /// Write-only. It can switch the name box on but never switches it off.
        /// </summary>
        public AppObject _AppObject
        {
            set
            {
                this.appObject = value;
                this.nTextBoxName.DataContext = value;

                if (appObject is AssaController
                    || appObject is IPolon6000Element)
                {
                    this.nTextBoxName.IsEnabled = true;
                }
            }
        }
        #endregion
    }
}
