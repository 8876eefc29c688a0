/*
 * Shows a numeric variable's value in a label, optionally prefixed by a caption. Setting
 * VariableId fetches the variable from VariableCache. The Variable setter may then swap the
 * caption for the variable's name, and OnTextChanged recomposes "caption value" into the label.
 * Both update paths re-post themselves onto the label's dispatcher when called off its thread.
 * ChangeVariable lets callers push a newer instance of the same variable.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VariableElement : LabelElement
    {
        /// <summary>
        /// Only the id is persisted; the variable object is NonSerialized and is fetched again in
        /// Init or when VariableId changes.
        /// </summary>
        private long _variableId;
        [NonSerialized]
        private NumericVariableBase _variable;
        private double _precision;
        private const string VirtualVariableName = "Virtual variable";

        public VariableElement()
        {
            // 15 is the largest digit count Math.Round accepts for a double, so the value shows
            // unrounded by default.
            this._precision = 15;
            // The caption starts as the translated placeholder, which UpdateText treats as
            // replaceable by the variable's name.
            this.text = Translation.dictionary.Instance[VirtualVariableName];
        }

        [UserPropertyVariable(VirtualVariableName)]
        public long VariableId
        {
            get
            {
                return this._variableId;
            }
            set
            {
                if (this._variableId != value)
                {
                    this._variableId = value;
                    // An id of zero or less means no variable, and the value part of the label
                    // becomes empty.
                    if (this._variableId > 0)
                    {
                        Variable = VariableCache.Instance.GetVariable(VariableId);
                    }
                    else
                    {
                        Variable = null;
                    }
                    this.OnTextChanged();
                }
            }
        }

        public override string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                if (this.text != value)
                {
                    this.text = value;
                    this.OnTextChanged();
                }
            }
        }

        [UserPropertyNumeric("Precision", 0, 15, 1)]
        public double Precision
        {
            get
            {
                return this._precision;
            }
            set
            {
                if (this._precision != value)
                {
                    this._precision = value;
                    this.OnTextChanged();
                }
            }
        }

        private NumericVariableBase Variable
        {
            get
            {
                return this._variable;
            }
            set
            {
                // The old variable is kept so UpdateText can tell whether the caption was still
                // the previous variable's name.
                NumericVariableBase previous = this._variable;
                this._variable = value;
                this.UpdateText(previous, this._variable);
            }
        }

        private string ValueText
        {
            get
            {
                // Subtypes are tried in turn; a null or unmatched variable yields an empty value
                // text.
                BoolVariable boolValue = this.Variable as BoolVariable;
                if (boolValue != null)
                {
                    if (boolValue.Value)
                    {
                        return Translation.dictionary.Instance["TRUE"];
                    }
                    else
                    {
                        return Translation.dictionary.Instance["FALSE"];
                    }
                }

                LongVariable longValue = this.Variable as LongVariable;
                if (longValue != null)
                {
                    return longValue.Value.ToString();
                }

                DoubleVariable doubleValue = this.Variable as DoubleVariable;
                if (doubleValue != null)
                {
                    // Precision is truncated to int; for example, 3.14159 with Precision 2 gives
                    // "3.14". ToString uses the current culture.
                    return Math.Round(doubleValue.Value, (int)this.Precision).ToString();
                }

                CounterVariable counterValue = this.Variable as CounterVariable;
                if (counterValue != null)
                {
                    return counterValue.Value.ToString();
                }

                return string.Empty;
            }
        }

        public override void AdjustText()
        {
            // Builds a fresh TextBlock so the strike and underline decorations can be applied;
            // OnTextChanged later changes only its Text, so the decorations survive.
            TextBlock textBlock = new TextBlock();
            textBlock.Text = ComposeText();

            if (MyFont.strikeline)
            {
                textBlock.TextDecorations.Add(TextDecorations.Strikethrough);
            }

            if (MyFont.underline)
            {
                textBlock.TextDecorations.Add(TextDecorations.Underline);
            }

            this.MyLabel.FontFamily = MyFont.AsFontFamily;
            this.MyLabel.FontWeight = MyFont.Bold ? FontWeights.Bold : FontWeights.Normal;
            this.MyLabel.FontStyle = MyFont.Italic ? FontStyles.Italic : FontStyles.Normal;
            this.MyLabel.FontSize = MyFont.Size;
            this.MyLabel.Foreground = new SolidColorBrush(MyFont.FontColorMedia);
            this.MyLabel.Content = textBlock;                
        }

        public override void Init(VisualElementInitParameters initParameters)
        {
            base.Init(initParameters);
            
            // The variable is not serialized, so it has to be fetched again here. The Variable
            // setter runs UpdateText, and OnTextChanged then refreshes the shown value.
            if (VariableId > 0)
            {
                Variable = VariableCache.Instance.GetVariable(VariableId);
                if (Variable != null)
                {
                    OnTextChanged();
                }
            }
        }

        public void ChangeVariable(NumericVariableBase variable)
        {
            // An instance with a different id is ignored, and a null argument throws when its Id
            // is read.
            if (variable.Id == this.VariableId)
            {
                this.Variable = variable;
                OnTextChanged();
            }
        }

        private string ComposeText()
        {
            StringBuilder builder = new StringBuilder();

            // For example, caption "Temp" with a double 21.456 at Precision 1 gives "Temp 21.5";
            // an empty caption gives just "21.5".
            if (!string.IsNullOrEmpty(Text))
            {
                builder.AppendFormat("{0} ", Text);
            }
            builder.Append(ValueText);

            return builder.ToString();
        }

        private void OnTextChanged()
        {
            if (this.MyLabel != null)
            {
                // Off the UI thread, the call is re-queued at Background priority and runs again
                // on the label's thread; if Dispatcher is null, the update is dropped.
                if (!this.MyLabel.CheckAccess())
                {
                    if (this.MyLabel.Dispatcher != null)
                    {
                        this.MyLabel.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                        {
                            OnTextChanged();
                        }));
                    }
                }
                else
                {
                    // The TextBlock made by AdjustText is updated in place to keep its
                    // decorations; otherwise the plain string is set as content.
                    if (this.MyLabel.Content is TextBlock)
                    {
                        ((TextBlock)this.MyLabel.Content).Text = ComposeText();
                    }
                    else
                    {
                        this.MyLabel.Content = ComposeText();
                    }
                }
            }
        }

        private void UpdateText(NumericVariableBase previous, NumericVariableBase current)
        {
            // With no label, it runs directly on the calling thread. Off the UI thread, it
            // re-queues itself with the same previous/current pair.
            if (this.MyLabel != null && !this.MyLabel.Dispatcher.CheckAccess())
            {
                this.MyLabel.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action<NumericVariableBase, NumericVariableBase>(UpdateText), previous, current);
            }
            else
            {
                if (!string.IsNullOrEmpty(Text))
                {
                    // A caption the user typed is kept; it is replaced only when it is empty, the
                    // placeholder, or the previous variable's name. For example, "Pump A" with a
                    // previous variable named "P1" stays "Pump A".
                    if (Text == Translation.dictionary.Instance[VirtualVariableName] ||
                        (previous != null && previous.Name == Text))
                    {
                        // This assigns through the base class setter, not this class's override,
                        // so the override's OnTextChanged call does not run here.
                        base.Text = GetVariableName(current);
                    }
                }
                else
                {
                    base.Text = GetVariableName(current);
                }
            }
        }

        private static string GetVariableName(NumericVariableBase variable)
        {
            // A null variable or name gives an empty caption.
            if (variable != null &&
                variable.Name != null)
            {
                return variable.Name;
            }

            return string.Empty;
        }
    }
}
