/*
 * Edits the Expression of a TextReaderLogCondition. An existing condition passed to the
 * constructor is cast and its expression shown in the text box, while a null argument gets a new
 * condition. Text changes are written straight into that same object. GetProcessor returns that
 * object, or a new empty condition if none is held.
 */
using Calsavex.NIS.Common.Essential.Actions.Conditions.LogsConditions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Actions.DevLogConfigurationCtrl
{
    /// <summary>
    /// Interaction logic for TextReaderContextCtrl.xaml
    /// </summary>
    public partial class TextReaderContextCtrl : UserControl, IProcessorConfgurator
    {
        TextReaderLogCondition proc;
        public TextReaderContextCtrl(Common.Essential.Actions.Conditions.LogsConditions.DeviceLogConditionBase processor)
        {
            InitializeComponent();
            if (processor != null)
            {
                proc = processor as TextReaderLogCondition;

                TextBoxExpression.Value = proc.Expression;
            }
            else
            {
                proc = new TextReaderLogCondition();
            }
        }

        public Common.Essential.Actions.Conditions.LogsConditions.DeviceLogConditionBase GetProcessor()
        {
            if (proc == null)
                return new TextReaderLogCondition();
            return proc;
        }

        private void TextBoxExpression_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (proc != null)
                proc.Expression = TextBoxExpression.Value;
        }
    }
}
