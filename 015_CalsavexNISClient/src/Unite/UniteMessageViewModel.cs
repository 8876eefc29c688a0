/*
 * Backs a message-composition form: the base view model holds editable text and numeric fields,
 * plus selections from lookup lists it builds itself. It registers one validation rule for each of
 * ten properties and re-runs a rule whenever its property raises PropertyChanged. Choosing a
 * message type through SelectedMessage resets every field to its defaults and validates them all,
 * while Initialize(order) loads an existing order instead. FillOrder copies the current values
 * back into the Order object, converting the numeric text to integers. The derived with-request
 * view model adds a CanReject flag that follows the same load, reset and fill path.
 */
using CalreVan.OAXMLMessages;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Client.ViewModels;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Tuple = System.Tuple;

namespace Calsavex.NIS.Client.Unite
{
    /// <summary>
    /// Each selection is a tuple taken from one of the lookup lists, pairing the value sent in the
    /// order (Item1) with its display label; only Item1 is matched on load and copied by FillOrder.
    /// </summary>
    class UniteMessageViewModelBase : ValidatableViewModelBase
    {
        /// <summary>
        /// All text fields start empty, so the rules for Subject, Body, MessageCategory and the
        /// three numeric fields report "Field cannot be empty" until values are loaded.
        /// timeInterval, repetitionsCount and messageTime are held as text so that a non-numeric
        /// entry can be stored and reported by ValidateNumber; FillOrder converts them to integers.
        /// </summary>
        private string subject = "";
        private string body = "";
        private string messageTime = "";
        private string messageCategory = "";
        private string timeInterval = "";
        private string repetitionsCount = "";

        private Tuple<OAPMessageIntensity, string> selectedIntensity;
        private Tuple<OAPMessageColour, string> selectedColor;
        private bool isUrgent;
        private Tuple<int, string> selectedPriority;
        private Tuple<int, string> selectedBeep;

        private Tuple<UniteMessages, string> _selectedMessage;
        /// <summary>
        /// FillOrder writes into this object. It is assigned from outside and never created here,
        /// so it must be set before FillOrder runs.
        /// </summary>
        private UniteSendBaseMessageOrder _order;

        /// <summary>
        /// These three flags are computed from SelectedMessage and are false while no message type
        /// is selected. They have no backing fields, which is why Initialize() raises their change
        /// notifications by hand.
        /// </summary>
        public bool IsNormalMessage
        {
            get
            {
                if (SelectedMessage == null)
                    return false;

                return SelectedMessage.Item1 == UniteMessages.Normal;
            }
        }
        public bool IsWithRequestMessage
        {
            get
            {
                if (SelectedMessage == null)
                    return false;

                return SelectedMessage.Item1 == UniteMessages.WithRequest;
            }
        }
        public bool IsInteractiveMessage
        {
            get
            {
                if (SelectedMessage == null)
                    return false;

                return SelectedMessage.Item1 == UniteMessages.Interactive;
            }
        }

        /// <summary>
        /// The lookup lists are filled once in the constructor. Selections should be entries from
        /// them, because both Initialize methods match on Item1 and fall back to the first entry.
        /// </summary>
        public List<Tuple<int, string>> Priorities { get; set; }
        public List<Tuple<OAPMessageIntensity, string>> Intensities { get; set; }
        public List<Tuple<OAPMessageColour, string>> Colors { get; set; }

        public Tuple<OAPMessageIntensity, string> SelectedIntensity
        {
            get
            {
                return selectedIntensity;
            }
            set
            {
                SetProperty(ref selectedIntensity, value, nameof(SelectedIntensity));
            }
        }

        public Tuple<OAPMessageColour, string> SelectedColor
        {
            get
            {
                return selectedColor;
            }
            set
            {
                SetProperty(ref selectedColor, value, nameof(SelectedColor));
            }
        }

        public List<Tuple<int, string>> Beeps { get; set; }
        public bool Urgent
        {
            get
            {
                return isUrgent;
            }
            set
            {
                SetProperty(ref isUrgent, value, nameof(Urgent));
            }
        }
        public string TimeInterval
        {
            get
            {
                return timeInterval;
            }
            set
            {
                SetProperty(ref timeInterval, value, nameof(TimeInterval));
            }
        }

        public string RepetitionsCount
        {
            get
            {
                return repetitionsCount;
            }
            set
            {
                SetProperty(ref repetitionsCount, value, nameof(RepetitionsCount));
            }
        }

        public string MessageTime
        {
            get
            {
                return messageTime;
            }
            set
            {
                SetProperty(ref messageTime, value, nameof(MessageTime));
            }
        }

        public string MessageCategory
        {
            get
            {
                return messageCategory;
            }
            set
            {
                SetProperty(ref messageCategory, value, nameof(MessageCategory));
            }
        }

        public string Subject
        {
            get
            {
                return subject;
            }
            set
            {
                SetProperty(ref subject, value, nameof(Subject));
            }
        }

        public string Body
        {
            get
            {
                return body;
            }
            set
            {
                SetProperty(ref body, value, nameof(Body));
            }
        }
        /// <summary>
        /// Rules are registered and the lists are built here, but nothing is selected yet, so every
        /// Selected* property stays null until an Initialize method runs or a value is set.
        /// </summary>
        public UniteMessageViewModelBase() : base(new Navigator())
        {
            AddRule(nameof(Subject), () => ValidateSubject());
            AddRule(nameof(SelectedBeep), () => ValidateBeep());
            AddRule(nameof(SelectedIntensity), () => ValidateIntensity());
            AddRule(nameof(SelectedColor), () => ValidateColor());
            AddRule(nameof(SelectedPriority), () => ValidatePriority());
            AddRule(nameof(Body), () => ValidateBody());
            AddRule(nameof(MessageCategory), () => ValidateCategory());
            AddRule(nameof(RepetitionsCount), () => ValidateNumber(RepetitionsCount, nameof(RepetitionsCount)));
            AddRule(nameof(TimeInterval), () => ValidateNumber(TimeInterval, nameof(TimeInterval)));
            AddRule(nameof(MessageTime), () => ValidateNumber(MessageTime, nameof(MessageTime)));

            // Re-runs the matching rule whenever one of the ten rule-backed properties changes.
            PropertyChanged += UniteNormalMessageViewModel_PropertyChanged;

            Priorities = CreatePriorities();
            Intensities = CreateEnumList<OAPMessageIntensity>();
            Colors = CreateEnumList<OAPMessageColour>();
            Beeps = CreateBeeps();

        }

        /// <summary>
        /// ValidateBeep, ValidateIntensity, ValidateColor and ValidatePriority share one shape: a
        /// null selection fails with "Field cannot be empty" and any selection passes. If an
        /// exception occurs, it yields a translated "Error: &lt;property&gt;" result and is logged
        /// rather than propagated.
        /// </summary>
        private RuleResult ValidateBeep()
        {
            RuleResult result = null;
            try
            {
                if (SelectedBeep == null)
                {
                    result = new RuleResult(Translation.dictionary.Instance["Field cannot be empty"]);
                }
                else
                {
                    result = RuleResult.Valid;
                }
            }
            catch (Exception ex)
            {
                string errorMessage = Translation.dictionary.Instance["Error"] + ": " + Translation.dictionary.Instance[nameof(SelectedBeep)];
                result = new RuleResult(errorMessage);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions(errorMessage, ex);
            }
            return result;
        }

        private RuleResult ValidateIntensity()
        {
            RuleResult result = null;
            try
            {
                if (SelectedIntensity == null)
                {
                    result = new RuleResult(Translation.dictionary.Instance["Field cannot be empty"]);
                }
                else
                {
                    result = RuleResult.Valid;
                }
            }
            catch (Exception ex)
            {
                string errorMessage = Translation.dictionary.Instance["Error"] + ": " + Translation.dictionary.Instance[nameof(SelectedIntensity)];
                result = new RuleResult(errorMessage);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions(errorMessage, ex);
            }
            return result;
        }

        private RuleResult ValidateColor()
        {
            RuleResult result = null;
            try
            {
                if (SelectedColor == null)
                {
                    result = new RuleResult(Translation.dictionary.Instance["Field cannot be empty"]);
                }
                else
                {
                    result = RuleResult.Valid;
                }
            }
            catch (Exception ex)
            {
                string errorMessage = Translation.dictionary.Instance["Error"] + ": " + Translation.dictionary.Instance[nameof(SelectedColor)];
                result = new RuleResult(errorMessage);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions(errorMessage, ex);
            }
            return result;
        }

        private RuleResult ValidatePriority()
        {
            RuleResult result = null;
            try
            {
                if (SelectedPriority == null)
                {
                    result = new RuleResult(Translation.dictionary.Instance["Field cannot be empty"]);
                }
                else
                {
                    result = RuleResult.Valid;
                }
            }
            catch (Exception ex)
            {
                string errorMessage = Translation.dictionary.Instance["Error"] + ": " + Translation.dictionary.Instance[nameof(SelectedPriority)];
                result = new RuleResult(errorMessage);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions(errorMessage, ex);
            }
            return result;
        }

        /// <summary>
        /// Runs all ten rules regardless of which field changed, so a freshly reset or loaded form
        /// shows every error at once. The SelectedMessage setter calls it right after resetting the
        /// fields.
        /// </summary>
        public virtual void ValidateFields()
        {
            Validate(nameof(Subject));
            Validate(nameof(Body));
            Validate(nameof(MessageCategory));
            Validate(nameof(SelectedBeep));
            Validate(nameof(SelectedColor));
            Validate(nameof(SelectedIntensity));
            Validate(nameof(RepetitionsCount));
            Validate(nameof(TimeInterval));
            Validate(nameof(MessageTime));
            Validate(nameof(SelectedPriority));            
        }

        /// <summary>
        /// Loads an existing order. Each selection is matched by Item1 against the order's value
        /// and falls back to the list's first entry when nothing matches. For example, an order
        /// priority of 12 is outside the 1 to 9 list and selects priority 1, while a beep of 7
        /// selects the entry labelled "7". The numbers are turned back into text so the numeric
        /// rules can check them.
        /// </summary>
        public virtual void Initialize(UniteSendBaseMessageOrder o)
        {
            Subject = o.Subject;
            Body = o.Body;
            MessageCategory = o.MessageCategory;
            if (Intensities.Any())
            {
                SelectedIntensity = Intensities.Where(x => x.Item1 == o.Intensity).FirstOrDefault();
            }
            if (SelectedIntensity == null)
            {
                SelectedIntensity = Intensities.First();
            }

            if (Colors.Any())
            {
                SelectedColor = Colors.Where(x => x.Item1 == o.Color).FirstOrDefault();
            }
            if (SelectedColor == null)
            {
                SelectedColor = Colors.First();
            }
            if (Priorities.Any())
            {
                SelectedPriority = Priorities.Where(x => x.Item1 == o.Priority).FirstOrDefault();
                if (SelectedPriority == null)
                {
                    SelectedPriority = Priorities.First();
                }
            }
            if (Beeps.Any())
            {
                SelectedBeep = Beeps.Where(x => x.Item1 == o.Beep).FirstOrDefault();
                if (SelectedBeep == null)
                {
                    SelectedBeep = Beeps.First();
                }
            }
            Urgent = o.Urgent;
            TimeInterval = o.TimeInterval.ToString();
            RepetitionsCount = o.RepetitionsCount.ToString();
            MessageTime = o.MessageTime.ToString();
        }

        /// <summary>
        /// Resets the form for a newly selected message type: first intensity and first color,
        /// priority 6 and beep 2 when they are in their lists (otherwise the first entry), not
        /// urgent, interval and repetitions "1", and message time "128". It is virtual, so a
        /// derived model also resets its own fields when SelectedMessage changes.
        /// </summary>
        public virtual void Initialize()
        {
            // Raised here because the SelectedMessage setter only stores its field and notifies
            // nothing itself, so bound views learn of the new message type only through these
            // calls.
            OnPropertyChanged(nameof(IsNormalMessage));
            OnPropertyChanged(nameof(IsWithRequestMessage));
            OnPropertyChanged(nameof(IsInteractiveMessage));

            if (Intensities.Any())
            {
                SelectedIntensity = Intensities.First();
            }
            if (Colors.Any())
            {
                SelectedColor = Colors.First();
            }
            if (Priorities.Any())
            {
                SelectedPriority = Priorities.Where(x => x.Item1 == 6).FirstOrDefault();
                if (SelectedPriority == null)
                {
                    SelectedPriority = Priorities.First();
                }
            }
            if (Beeps.Any())
            {
                SelectedBeep = Beeps.Where(x => x.Item1 == 2).FirstOrDefault();
                if (SelectedBeep == null)
                {
                    SelectedBeep = Beeps.First();
                }
            }
            Urgent = false;
            TimeInterval = "1";
            RepetitionsCount = "1";
            MessageTime = "128";
        }

        /// <summary>
        /// Every name passed to Validate here is one registered in the constructor. A property
        /// without a rule, such as Urgent, is ignored.
        /// </summary>
        private void UniteNormalMessageViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Subject))
            {
                Validate(nameof(Subject));
            }
            if (e.PropertyName == nameof(Body))
            {
                Validate(nameof(Body));
            }
            if (e.PropertyName == nameof(MessageCategory))
            {
                Validate(nameof(MessageCategory));
            }
            if (e.PropertyName == nameof(SelectedBeep))
            {
                Validate(nameof(SelectedBeep));
            }
            if (e.PropertyName == nameof(SelectedColor))
            {
                Validate(nameof(SelectedColor));
            }
            if (e.PropertyName == nameof(SelectedIntensity))
            {
                Validate(nameof(SelectedIntensity));
            }
            if (e.PropertyName == nameof(SelectedPriority))
            {
                Validate(nameof(SelectedPriority));
            }
            if (e.PropertyName == nameof(RepetitionsCount) || e.PropertyName == nameof(TimeInterval) || e.PropertyName == nameof(MessageTime))
            {
                Validate(e.PropertyName);
            }
        }

        /// <summary>
        /// Null or empty text fails as empty. Otherwise the text must parse as an int: "12a", "3.5"
        /// or a value beyond the int range fails with "Error: &lt;translated property name&gt;".
        /// "-5" or a number with surrounding spaces passes, because int.TryParse allows a leading
        /// sign and whitespace. No range is checked, so "0" passes.
        /// </summary>
        private RuleResult ValidateNumber(string value, string propertyName)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new RuleResult(Translation.dictionary.Instance["Field cannot be empty"]);
            }
            int number;
            if (!int.TryParse(value, out number))
            {
                return new RuleResult(Translation.dictionary.Instance["Error"] + ": " + Translation.dictionary.Instance[propertyName]);
            }
            return RuleResult.Valid;
        }

        /// <summary>
        /// Copies the current selections and values into Order, taking Item1 of each selected
        /// tuple. Any exception, for example from a null Order or a null SelectedMessage, is logged
        /// and swallowed. Assignments made before the failure remain, the ones after it are
        /// skipped, and the caller is not told.
        /// </summary>
        public virtual void FillOrder()
        {
            try
            {
                Order.MessageType = SelectedMessage.Item1;
                Order.Body = Body;
                Order.Subject = Subject;
                Order.Beep = SelectedBeep.Item1;
                Order.Priority = SelectedPriority.Item1;
                // RepetitionsCount, TimeInterval and MessageTime are checked by their validation
                // rules before this conversion. A null string converts to 0.
                Order.RepetitionsCount = Convert.ToInt32(RepetitionsCount);
                Order.TimeInterval = Convert.ToInt32(TimeInterval);
                Order.Intensity = SelectedIntensity.Item1;
                Order.Urgent = Urgent;
                Order.Color = SelectedColor.Item1;
                Order.MessageTime = Convert.ToInt32(MessageTime);
                // An empty or null category is stored as the empty string, so
                // Order.MessageCategory is never set to null here.
                Order.MessageCategory = string.IsNullOrEmpty(MessageCategory) ? "" : MessageCategory;
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("UniteSendNormalMessageViewModel GetOrders ", ex);
            }
        }

        /// <summary>
        /// Nine entries, priorities 1 to 9, each labelled with its own number; this includes the 6
        /// that Initialize() looks for.
        /// </summary>
        private List<Tuple<int, string>> CreatePriorities()
        {
            List<Tuple<int, string>> result = new List<Tuple<int, string>>();

            for (int i = 1; i < 10; i++)
            {
                result.Add(new Tuple<int, string>(i, i.ToString()));
            }

            return result;
        }

        /// <summary>
        /// Ten entries, beeps 0 to 9, each labelled with its own number; this includes the 2 that
        /// Initialize() looks for.
        /// </summary>
        private List<Tuple<int, string>> CreateBeeps()
        {
            List<Tuple<int, string>> result = new List<Tuple<int, string>>();

            for (int i = 0; i < 10; i++)
            {
                result.Add(new Tuple<int, string>(i, i.ToString()));
            }

            return result;
        }

        public Tuple<int, string> SelectedPriority
        {
            get
            {
                return selectedPriority;
            }
            set
            {
                SetProperty(ref selectedPriority, value, nameof(SelectedPriority));
            }
        }

        public Tuple<int, string> SelectedBeep
        {
            get
            {
                return selectedBeep;
            }
            set
            {
                SetProperty(ref selectedBeep, value, nameof(SelectedBeep));
            }
        }

        /// <summary>
        /// The subject must be non-empty and shorter than 1000 characters: 999 characters pass,
        /// while 1000 fail with "Field length must be less than 1000". The catch block mirrors the
        /// one in the selection rules.
        /// </summary>
        private RuleResult ValidateSubject()
        {
            RuleResult result = null;
            try
            {
                if (string.IsNullOrEmpty(Subject))
                {
                    result = new RuleResult(Translation.dictionary.Instance["Field cannot be empty"]);
                }
                else if (Subject.Length >= 1000)
                {
                    result = new RuleResult(Translation.dictionary.Instance["Field length must be less than"] + " " +
                     1000.ToString());
                }
                else
                {
                    result = RuleResult.Valid;
                }
            }
            catch (Exception ex)
            {
                string errorMessage = Translation.dictionary.Instance["Error"] + ": " + Translation.dictionary.Instance[nameof(Subject)];
                result = new RuleResult(errorMessage);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions(errorMessage, ex);
            }
            return result;
        }

        /// <summary>
        /// Same shape as ValidateSubject with a limit of 5000, so Body may hold at most 4999
        /// characters.
        /// </summary>
        private RuleResult ValidateBody()
        {
            RuleResult result = null;
            try
            {
                if (string.IsNullOrEmpty(Body))
                {
                    result = new RuleResult(Translation.dictionary.Instance["Field cannot be empty"]);
                }
                else if (Body.Length >= 5000)
                {
                    result = new RuleResult(Translation.dictionary.Instance["Field length must be less than"] + " " +
                     5000.ToString());
                }
                else
                {
                    result = RuleResult.Valid;
                }
            }
            catch (Exception ex)
            {
                string errorMessage = Translation.dictionary.Instance["Error"] + ": " + Translation.dictionary.Instance[nameof(Body)];
                result = new RuleResult(errorMessage);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions(errorMessage, ex);
            }
            return result;
        }

        /// <summary>
        /// The limit is 100, so a category may hold at most 99 characters. This rule rejects an
        /// empty category even though FillOrder would store one as the empty string.
        /// </summary>
        private RuleResult ValidateCategory()
        {
            RuleResult result = null;
            try
            {
                if (string.IsNullOrEmpty(MessageCategory))
                {
                    result = new RuleResult(Translation.dictionary.Instance["Field cannot be empty"]);
                }
                else if (MessageCategory.Length >= 100)
                {
                    result = new RuleResult(Translation.dictionary.Instance["Field length must be less than"] + " " +
                     100.ToString());
                }
                else
                {
                    result = RuleResult.Valid;
                }
            }
            catch (Exception ex)
            {
                string errorMessage = Translation.dictionary.Instance["Error"] + ": " + Translation.dictionary.Instance[nameof(MessageCategory)];
                result = new RuleResult(errorMessage);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions(errorMessage, ex);
            }
            return result;
        }

        /// <summary>
        /// Tuple does not overload !=, so this compares references: assigning the same instance
        /// does nothing. A different value, including null, resets every field through the virtual
        /// Initialize() and then re-validates. Any order loaded earlier through Initialize(order)
        /// is overwritten by these defaults.
        /// </summary>
        public Tuple<UniteMessages, string> SelectedMessage
        {
            get => _selectedMessage;
            set
            {
                if (_selectedMessage != value)
                {
                    _selectedMessage = value;
                    Initialize();
                    ValidateFields();
                }
            }
        }

        /// <summary>
        /// Builds one entry per value of T, in the order Enum.GetValues returns them. Each entry is
        /// labelled with the translation keyed by the value's name; Initialize matches and
        /// FillOrder sends the enum value itself, not the label.
        /// </summary>
        public List<Tuple<T, string>> CreateEnumList<T>() where T : Enum
        {
            List<Tuple<T, string>> result = new List<Tuple<T, string>>();
            foreach (T item in Enum.GetValues(typeof(T)).OfType<T>().ToList<T>())
            {
                result.Add(new Tuple<T, string>(item, Translation.dictionary.Instance[item.ToString()]));
            }
            return result;
        }

        /// <summary>
        /// The setter only stores a new reference and raises no change notification.
        /// </summary>
        public UniteSendBaseMessageOrder Order
        {
            get => _order;
            set
            {
                if (_order != value)
                {
                    _order = value;
                }
            }
        }
    }

    /// <summary>
    /// Adds a CanReject flag for with-request messages. Each override calls the base version first,
    /// so CanReject is handled on top of the shared fields.
    /// </summary>
    class UniteWithRequestMessageViewModel : UniteMessageViewModelBase
    {
        private bool canReject;

        public bool CanReject
        {
            get
            {
                return canReject;
            }
            set
            {
                SetProperty(ref canReject, value, nameof(CanReject));
            }
        }

        /// <summary>
        /// The base constructor has already built the lists and registered the rules by this point;
        /// CanReject has no rule and starts false.
        /// </summary>
        public UniteWithRequestMessageViewModel()
        {
            CanReject = false;
        }

        public override void Initialize(UniteSendBaseMessageOrder o)
        {
            base.Initialize(o);
            CanReject = o.CanReject;
        }

        /// <summary>
        /// Reached from the base SelectedMessage setter through virtual dispatch, so switching the
        /// message type also clears CanReject.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            CanReject = false;
        }

        /// <summary>
        /// The base FillOrder catches its own exceptions, so CanReject is still copied after a
        /// partial base fill. This outer catch only sees a failure of that assignment, such as a
        /// null Order.
        /// </summary>
        public override void FillOrder()
        {
            try
            {
                base.FillOrder();
                Order.CanReject = CanReject;
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("UniteWithRequestMessageViewmodel GetOrders ", ex);
            }
        }
    }
}
