/*
 * Shows and edits the start time of one trigger, looked up by id in TriggerCache. The TriggerId
 * setter and Init load the trigger and call OnTextChanged. OnTextChanged sets the button text and
 * tooltip from the trigger's name and start date, reposting itself to the button's dispatcher when
 * called off that thread. Outside edit mode a click opens the trigger-time editor after a password
 * check, or reports that no trigger is attached. DeleteTrigger and ChangeTrigger detach or replace
 * the trigger when the id matches.
 */
using System;
using Common.Server.Visualization.VisualElements.AlarmButton;
using System.Windows;
using System.Windows.Controls;
using DorsaTor.Essential;
using Trigger = DorsaTor.Essential.Trigger;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class TriggerButtonElement : ButtonElement, IEditTimeTrigger, IPassword
    {
        /// <summary>
        /// Not serialized, so only triggerId survives; Init reloads the object from the cache.
        /// </summary>
        [NonSerialized] private Trigger Trigger;
        private long triggerId;
        public TriggerButtonElement() : base() { }
        public TriggerButtonElement(bool generateId) : base(generateId) { }

        public bool EditTriggerTime { get; set; }

        [UserPropertyTrigger("Trigger")]
        public long TriggerId
        {
            get { return triggerId; }
            // Acts only when the id changes: a positive id loads the trigger from the cache, zero
            // or below clears it, and the text is refreshed either way. Setting 5 twice loads
            // trigger 5 once.
            set
            {
                if (triggerId != value)
                {
                    triggerId = value;
                    if (triggerId > 0)
                    {
                        Trigger = ClientSide.TriggerCache.Instance.GetTrigger(TriggerId);                        
                    }
                    else
                        Trigger = null;
                    OnTextChanged();
                }
            }
        }
        /// <summary>
        /// Does nothing before MyButton exists; from another thread it reposts itself at Background
        /// priority and updates the text there.
        /// </summary>
        void OnTextChanged()
        {
            if (MyButton != null)
            {
                if (MyButton.CheckAccess())
                {
                    if (Trigger != null)
                    {
                        Text = Translation.dictionary.Instance["Trigger"] + ": " + Trigger.Name + " " + Trigger.StartDate.ToString();
                    }
                    else
                    {
                        Text = Translation.dictionary.Instance["Trigger"];
                    }
                    MyButton.ToolTip = this.GetToolTip();
                }
                else
                {
                    if (MyButton.Dispatcher != null)
                    {
                        MyButton.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                            new System.Action(OnTextChanged));
                    }
                }
            }
        }
        /// <summary>
        /// Removes the trigger and unassigns the trigger from the element. The trigger can be safely deleted afterwards.
        /// </summary>
        public void DeleteTrigger(long triggerId)
        {
            if (TriggerId == triggerId)
            {
                // When the id is still positive, setting it to -1 already runs OnTextChanged
                // through the setter, so the text ends as the plain Trigger label.
                Trigger = null;
                TriggerId = -1;
                OnTextChanged();
            }
        }
        /// <summary>
        /// Replaces the assigned trigger when its ID matches.
        /// </summary>
        public void ChangeTrigger(Trigger trigger)
        {
            // The id stays the same, so only the cached object is swapped and the text picks up
            // the new name and start date.
            if (trigger.Id == TriggerId)
            {
                Trigger = trigger;
                OnTextChanged();
            }
        }
        public override void Init(VisualElementInitParameters initParameters)
        {
			// The button is created before base.Init, and the chosen bitmap is loaded only when
			// the image index is not the default.
			WPFElement = new AnButton();

			if (imageIndexElement.defaultValue == false)
			{
				long i = imageIndexElement.number;
				LoadBitmapById(i);
			}

            base.Init(initParameters);
            // The button is enabled only when editing the trigger time is allowed.
            ElementEnabled = CanEditTimeTrigger;
            // Trigger is reloaded here because it is not serialized and the setter only loads on a
            // changed id.
            if (TriggerId > 0)
            {
                Trigger = ClientSide.TriggerCache.Instance.GetTrigger(TriggerId);
            }

            OnTextChanged();
            MyButton.Click += new RoutedEventHandler(button_Click);
        }
        [UserPropertyDescription("Text", typeof(IEditTimeTrigger))]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }
        protected override ToolTip GetToolTip()
        {
            string toolTipText = "";
            if (Trigger != null)
            {
                toolTipText = Translation.dictionary.Instance["Name"] + ": " + Trigger.Name + Environment.NewLine + Translation.dictionary.Instance["Name"] + ": " + Trigger.StartDate.ToString();

            }
            else
            {
                toolTipText = Translation.dictionary.Instance["No trigger attached"];
            }
            return ZonesHelper.GetToolTip(toolTipText);
        }
        public override bool CanEditTimeTrigger
        {
            get
            {
                return base.CanEditTimeTrigger;
            }

        }
        public bool PasswordRequired { get; set; }
        void button_Click(object sender, RoutedEventArgs e)
        {
            // Clicks in edit mode are ignored. An id of zero or below reports no trigger. A
            // positive id whose trigger is missing from the cache is reset to -1 before the same
            // message. Otherwise the editor opens only after CheckPassword passes.
            if (!editedShownPanel.InEditMode)
            {
                if (TriggerId <= 0)
                    ClientSide.ClientMethods.ShowMessageWindow(Translation.dictionary.Instance["No trigger attached"]);
                else
                {
                    if (Trigger != null)
                    {

                        if (this.CheckPassword())
                        {
                            ClientSide.ClientMethods.ShowWindowToEditTriggerTimeWithResult(Trigger);
                        }
                        return;
                    }
                    else
                    {
                        TriggerId = -1;
                        OnTextChanged();
                        ClientSide.ClientMethods.ShowMessageWindow(Translation.dictionary.Instance["No trigger attached"]);
                    }
                }
            }
        }
        
    }
}
