/*
 * Hosts a delay editor and holds the command reaction being edited; reading NewCommandReaction
 * writes the editor's delay into that reaction, and SetControls copies its delay back into the
 * editor.
 */
using System.Windows.Controls;

using Translation;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for CommandReactionControl.xaml
    /// </summary>
    public partial class CommandReactionControl : UserControl, INewCommandReaction
    {
        public CommandReactionControl()
        {
            InitializeComponent();

            nUpDownDelay.Title = dictionary.Instance["Delay"] + " " + dictionary.Instance["(sec.)"];
        }

        public CommandReaction NewCommandReaction
        {
            get
            {
                if (cr != null)
                {
                    // The cast to int drops any fractional part of the editor value.
                    cr.Delay = (int)nUpDownDelay.Value;
                }

                return cr;
            }
            set
            {
                cr = value;
            }
        }

        /// <summary>
        /// Must be called after assigning a reaction for its delay to appear; with no reaction the
        /// editor keeps its current value.
        /// </summary>
        public void SetControls()
        {
            if (cr != null)
            {
                nUpDownDelay.Value = cr.Delay;
            }
        }

        private CommandReaction cr;
    }
}
