/*
 * Extends the button element into a button that runs a scenario on the server when clicked. Init
 * creates the AnButton and wires its Click handler before the base initialisation runs. OnLoad
 * restores a custom background image if one was chosen. A click outside edit mode either reports
 * that no scenario is attached or, after a password check, sends an executeScenario message
 * carrying TriggerId.
 */
using System;
using Common.Server.Visualization.VisualElements.AlarmButton;
using System.Xml.Serialization;
using System.Linq.Expressions;

using DorsaTor.Essential;
using Translation;
using Utilities.Communication;

using Calsavex.NIS.Common.ClientSide;

using CustomControls;

using System.Windows.Controls;
using System.Windows;


namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ReactionButtonElement : ButtonElement, IPassword
    {
        /// <summary>
        /// Returns the name of the ReactionId property through ReflectionUtility. The null sample
        /// appears only inside the lambda handed to it.
        /// </summary>
        public static string ReactionIdPropertyName
        {
            get
            {
                ReactionButtonElement sample = null;
                return ReflectionUtility
                    .GetPropertyName(() => sample.ReactionId);
            }
        }

        public long ReactionId { get; set; }

        [UserPropertyActionTrigger("Scenario")]
        public long TriggerId { get; set; }

        public override void Init(VisualElementInitParameters initParameters)
        {
            // The control must be assigned before the handler is attached, because MyButton is
            // only WPFElement cast to AnButton.
            WPFElement = new AnButton();
            MyButton.Click += new RoutedEventHandler(button_Click);
            base.Init(initParameters);
        }

        /// <summary>
        /// A non-default background index reloads its bitmap once the element is loaded. A default
        /// index leaves the plain button.
        /// </summary>
        public override void OnLoad()
        {
            if (imageIndexElement.defaultValue == false)
            {
                long bitmapId = imageIndexElement.number;
                LoadBitmapById(bitmapId);
            }
        }

        public bool PasswordRequired { get; set; }

        /// <summary>
        /// Clicks in edit mode are ignored. A TriggerId of 0 is treated as "no scenario" and shows
        /// a translated message. Any other id is sent only if CheckPassword returns true.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            if (!editedShownPanel.InEditMode)
            {
                if (TriggerId == 0)
                {
                    ClientSide.ClientMethods.ShowMessageWindow(dictionary.Instance["No scenario attached"]);
                }
                else
                {
                    if (CheckPassword())
                    {
                        ClientSide.ClientSide.Instance.Send(MessageType.executeScenario, TriggerId);
                    }
                }
            }
        }
    }
}
