/*
 * Builds the property-editing list for the drawing elements currently selected, and carries out
 * the edit buttons shown in that list. Assigning SelectedList finds the property descriptors that
 * all selected elements share. It wraps each descriptor flagged with a recognised attribute in the
 * matching UserProperty subclass, moves Text after Angle, and binds the result to listBox. Lookup
 * lists such as triggers, panels, zone compositions and variables are fetched from MessagesSender
 * on first read and then kept in fields. Click handlers find their property through the row's
 * DataContext, open a dialog and write the chosen value back. Other handlers align, nudge or
 * replace the selected elements, raising PropertyIsChanging before geometry changes and
 * ChangeTypeOccured with replacement elements.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.BaseClasses;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Client.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UserControl = System.Windows.Controls.UserControl;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using Border = System.Windows.Controls.Border;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;

/// this is gui for any element which is selected
namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for Prop.xaml
    /// </summary>
    public partial class Prop : UserControl
    {
        /// <summary>
        /// Wrapper built for a plain UserPropertyDescription property during the last selection.
        /// VariableChanged forces it to refresh, so a variable edit is reflected in the text row.
        /// It is cleared on every new selection.
        /// </summary>
        private UserProperty _textProperty;
        /// <summary>
        /// Cleared on every selection. WithImagesPropertyChanged forces a refresh of it only while
        /// it is non-null.
        /// </summary>
        private UserProperty _withImagesProperty;

        /// <summary>
        /// The elements being edited; every handler below acts on this list. Most handlers read it
        /// without a null check, so it has to be assigned through SelectedList before any button in
        /// the list can be used.
        /// </summary>
        private List<VisualElement> selectedList;

        /// <summary>
        /// Cache fields behind the lazy properties further down; null means not fetched yet. Except
        /// for the trigger list, a null reply from the server leaves the field null, so the next
        /// read asks the server again.
        /// </summary>
        private List<ActionTrigger> actionTriggers;
        private List<DorsaTor.Essential.Trigger> torlarenTriggers;
        private List<Schedule> schedules;
        private List<VirtualZoneComposition> virtualZoneCompositions;
        private List<Calsavex.NIS.Common.Panel> panels;
        private List<NumericVariableBase> variables;

        /// <summary>
        /// Raised before alignment and reposition moves and whenever a bound wrapper reports
        /// ValueIsChanging.
        /// </summary>
        internal event EventHandler PropertyIsChanging;
        /// <summary>
        /// Carries the replacement elements built by ChangeType_Click, one per selected element, in
        /// selection order.
        /// </summary>
        internal event EventHandler<ChangeTypeEventArgs> ChangeTypeOccured;

        private void FirePropertyIsChangingEvent()
        {
            // The subscriber list is read once into a local and invoked only when someone is
            // subscribed.
            var delegateInstance = PropertyIsChanging;
            delegateInstance?.Invoke(this, System.EventArgs.Empty);
        }

        private void FireChangeTypeOccuredEvent(List<VisualElement> listVisualElements)
        {
            // Same pattern as above; the argument wraps the list it is given, not a copy made
            // here.
            var delegateInstance = ChangeTypeOccured;
            delegateInstance?.Invoke(this, new ChangeTypeEventArgs(listVisualElements));
        }

        public Prop()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Returns true only when the list is non-empty and every element has CanEditTimeTrigger
        /// set. It stops with false at the first element that does not; for example [true, true]
        /// gives true, [true, false] gives false and an empty list gives false, because retVal
        /// starts false.
        /// </summary>
        private bool HasEditTriggerTimeRestriction(List<VisualElement> elems)
        {
            bool retVal = false;
            foreach (VisualElement e in elems)
            {
                if (e.CanEditTimeTrigger == true)
                {
                    retVal = true;
                }
                else
                {
                    return false;
                }
            }

            return retVal;
        }

		/// <summary>
		/// Write-only: each assignment throws away the previous rows and rebuilds the whole list
		/// for the new selection.
		/// </summary>
		public List<VisualElement> SelectedList
        {
            set
            {
                // Reset first so the handlers below never refresh a wrapper that belongs to the
                // previous selection.
                _textProperty = null;
                _withImagesProperty = null;
                selectedList = value;

                // Holds only the descriptors shared by every selected element, already filtered by
                // name in SelectedElementsProp.
                var collection = SelectedElementsProp(selectedList);
                var properties = new List<UserProperty>();

                // The attribute tests run in a fixed order and the first match wins, so a
                // descriptor carrying several of these attributes gets the wrapper of the earliest
                // test. A descriptor with none of them gets no row at all.
                foreach (PropertyDescriptor p in collection)
                {

                    UserProperty userProperty = null;
                    if (p.Attributes[typeof(UserPropertyImages)] != null)
						userProperty = new UserPropertyWithImages(selectedList, p);

					else if (p.Attributes[typeof(UserPropertyFields)] != null)
                    {
                        // The wrapper is built and then dropped when it offers no possible fields,
                        // so a property with nothing to pick from is not shown.
                        UserPropertyWithFields propWithFields = new UserPropertyWithFields(selectedList, p);
                        if (propWithFields.PossibleFields != null && propWithFields.PossibleFields.Count > 0)
							userProperty = propWithFields;
                    }
					else if (p.Attributes[typeof(UserPropertyTrigger)] != null)
					{
						// The time-trigger editor appears only if every selected element allows
						// editing time triggers. Reading TorlarenTriggers here fetches the trigger
						// list on first use.
						if (HasEditTriggerTimeRestriction(selectedList) == true)
							userProperty = new UserPropertyWithTrigger(selectedList, p, TorlarenTriggers);
					}
                    else if (p.Attributes[typeof(UserPropertyActionTrigger)] != null)
						userProperty = new UserPropertyWithActionTrigger(selectedList, p, ActionTriggers);

                    else if (p.Attributes[typeof(UserPropertyAppObjects)] != null)
						userProperty = new UserPropertyWithAppObject(selectedList, p);

					else if (p.Attributes[typeof(UserPropertyPanels)] != null)
						userProperty = new UserPropertyWithPanelId(selectedList, p, Panels);

					else if (p.Attributes[typeof(UserPropertyVirtualZoneComposition)] != null)
						userProperty = new UserPropertyWithVirtualZoneCompositions(selectedList, p, VirtualZoneCompositions);

					else if (p.Attributes[typeof(UserPropertyVideoView)] != null)
                        userProperty = new UserPropertyWithVideoView(selectedList, p);

					else if (p.Attributes[typeof(UserPropertyAlignment)] != null)
                        userProperty = new UserPropertyWithAlignment(selectedList, p);

					else if (p.Attributes[typeof(UserPropertyVideo)] != null)
                        userProperty = new UserPropertyWithVideo(selectedList, p);
                    else if (p.Attributes[typeof(UserPropertyNumeric)] != null)
                    {
                        //Check the HidePropertyInterface that is set in the UserPropertyNumeric of attribute            
                        if (HasHidePropertyInterfaceSet<UserPropertyNumeric>(p, selectedList))
                            continue;

                        // Reached only when no selected element has the attribute's hiding
                        // interface; HasHidePropertyInterfaceSet returning true means hide.
                        userProperty = new UserPropertyWithNumeric(selectedList, p);
                    }

					else if (p.Attributes[typeof(UserPropertyFont)] != null)
						userProperty = new UserPropertyWithFont(selectedList, p);

					else if (p.Attributes[typeof(UserPropertyOrderSettings)] != null)
					{
                        // Order settings are offered only when every selected element is a device
                        // with a pin-required order and all their app objects share one runtime
                        // type.
                        if (allElementsHasConfiguredOrder(selectedList) == false) continue;

                        userProperty = new UserPopertyWithOrderSettings(selectedList, p);
                    }
						
					else if (p.Attributes[typeof(UserPropertyRestart)] != null)
						userProperty = new UserPropertyWithRestart(selectedList, p);
					else if (p.Attributes[typeof(UserPropertyButtonsForAlignment)] != null)
						userProperty = new UserPropertyWithButtonsForAlignment(selectedList, p);
					else if (p.Attributes[typeof(UserPropertyAspectRatio)] != null)
						userProperty = new UserPropertyWithAspectRatio(selectedList, p);
					else if (p.Attributes[typeof(UserPropertyBoolean)] != null)
					{
                        //Check the HidePropertyInterface that is set in the UserPropertyBoolean of attribute            
                        if (!HasHidePropertyInterfaceSetForImageDeviceValue<UserPropertyBoolean>(p, selectedList))
                            continue;

                        // This case uses the other helper and reads its result the opposite way.
                        // The row is shown when no hiding interface is declared, or when at least
                        // one selected image device with an ISetValueChanged app object has that
                        // interface.
                        userProperty = new UserPropertyWithBoolean(selectedList, p);
					}
					else if (p.Attributes[typeof(UserPropertyReposition)] != null)
						userProperty = new UserPropertyWithReposition(selectedList, p);
					else if (p.Attributes[typeof(UserPropertyRange)] != null)
					{
                        //Check the HidePropertyInterface that is set in the UserPropertyRange of attribute            
                        if (HasHidePropertyInterfaceSet<UserPropertyRange>(p, selectedList))
                            continue;

                        // Same hide rule as the numeric case: skipped when any selected element
                        // has the declared interface.
                        userProperty = new UserPropertyWithRange(selectedList, p);
					}
					else if (p.Attributes[typeof(UserPropertyChangeType)] != null)
					{
						// The change-type editor is left out as soon as any selected element
						// implements IChangeTypeHidden.
						var hiddenElements = selectedList.Where(item => item is IChangeTypeHidden);

                        if (hiddenElements.Any() == false)
						userProperty = new UserPropertyWithChangeType(selectedList, p);
					}
                    else if (p.Attributes[typeof(UserPropertyVariable)] != null)
                    {
                        var userPropertyWithVariable = new UserPropertyWithVariable(selectedList, p, Variables);
                        // A fresh wrapper is created and subscribed for each selection, and its
                        // change refreshes the text row through VariableChanged.
                        userPropertyWithVariable.PropertyChanged += this.VariableChanged;
                        userProperty = userPropertyWithVariable;
                    }
					else if (p.Attributes[typeof(UserPropertyDescription)] != null)
                    {
                        //Check the HidePropertyInterface that is set in the UserPropertyDescription of attribute            
                        if (HasHidePropertyInterfaceSet<UserPropertyDescription>(p, selectedList))
                            continue;

                        // Kept in _textProperty so VariableChanged can force it to re-read its
                        // value.
                        _textProperty = new UserProperty(selectedList, p);
                        userProperty = _textProperty;
                    }

					if (userProperty != null)
                    {
                        // Every kept wrapper forwards its ValueIsChanging notice as
                        // PropertyIsChanging, so listeners hear about value edits as well as
                        // button moves.
                        userProperty.ValueIsChanging += (s, e) => { FirePropertyIsChangingEvent();} ;
						properties.Add(userProperty);
					}
				}

				// Reorders the list in place before binding so the bound order already has Text
				// right after Angle.
				SortProperties(properties);

				// Each row's DataContext becomes one wrapper, which is how the click handlers
				// below get back to their property from the sender.
				listBox.DataContext = properties;
            }
        }

        /// <summary>
        /// Forces the images wrapper to re-announce its value; it does nothing while no such
        /// wrapper is held.
        /// </summary>
        private void WithImagesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_withImagesProperty != null)
            {
                _withImagesProperty.ForceValueChanged();
            }
        }

        //this method checks if all selected elements are devices with a pin required order
        //and if their app objects are of the same type
        private bool allElementsHasConfiguredOrder(List<VisualElement> selectedList)
        {
            // Collects the app objects of the qualifying devices so their types can be compared
            // after the loop.
            List<AppObject> elements = new List<AppObject>();
            //if one of the elements is not such a device, method gets out immediately
            foreach (var elem in selectedList)
            {
                DeviceElement deviceElement = elem as DeviceElement;
                // Any element that is not a DeviceElement, has no app object or has no
                // pin-required order ends the check with false. An empty selection skips the loop
                // and yields true.
                if (deviceElement != null && deviceElement._AppObject != null &&
                    OrderInfo.HasAnyPinRequiredOrder(deviceElement._AppObject))
                {
                    elements.Add(deviceElement._AppObject);
                }
                else
                {
                    return false;
                }
            }
            //checking if they have the same types;
            return AllElementsAreTheSameType(elements);
        }

        private bool AllElementsAreTheSameType(List<AppObject> devices)
        {
            // Compares exact runtime types against the first entry: [A, A] gives true and [A, B]
            // gives false. An empty or single-entry list gives true.
            if (devices.Count >= 1)
            {
                Type elementType = devices[0].GetType();
                for (int i = 1; i < devices.Count; i++)
                {
                    if (devices[i].GetType() != elementType)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checks the HidePropertyInterface of the property's attribute.
        /// The property will be shown if no interface is set or if any image device with a value changed object has that interface
        /// </summary>
        private bool HasHidePropertyInterfaceSetForImageDeviceValue<T>(PropertyDescriptor p, List<VisualElement> selectedList) where T: UserPropertyDescription
        {
            //Get the T attribute that is set in the property
            T userPropertyWithValue = (T)p.Attributes[typeof(T)];
            // The caller reaches this only after finding the T attribute on p, so the cast finds
            // it. The where constraint is what makes HidePropertyInterface readable for both
            // generic helpers.
            var hidePropertyInterface = userPropertyWithValue.HidePropertyInterface;

            //if HidePropertyInterface don't have any value, then the property will be shown
            return hidePropertyInterface == null || selectedList.OfType<ImageDeviceElement>().Any(item => item._AppObject != null && item._AppObject is ISetValueChanged && item.HasInterface(hidePropertyInterface));
        }

        /// <summary>
        /// Checks that the property that the attribute define has a HidePropertyInterface set
        /// And if the selectedList don't have the HidePropertyInterface then the property will be shown
        /// </summary>
        private bool HasHidePropertyInterfaceSet<T>(PropertyDescriptor p, List<VisualElement> selectedList) where T: UserPropertyDescription
        {
            //Get the T attribute that is set in the property
            T userPropertyWithValue = (T)p.Attributes[typeof(T)];
            // Returns true, meaning hide, only when an interface is declared and at least one
            // selected element has it. With no interface it returns false and the row is shown;
            // this is the opposite sense of the image-device helper above.
            var hidePropertyInterface = userPropertyWithValue.HidePropertyInterface;

            //if HidePropertyInterface don't have any value, then the property will be shown
            return hidePropertyInterface != null && selectedList.Any(item => item.HasInterface(hidePropertyInterface));
        }

        /// <summary>
        /// Wired to each variable wrapper in the SelectedList setter; it refreshes the remembered
        /// text row, if any, so its displayed value follows the variable.
        /// </summary>
        private void VariableChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_textProperty != null)
            {
                _textProperty.ForceValueChanged();
            }
        }

		public List<ActionTrigger> ActionTriggers
		{
			get
			{
				// Only the filtered list is cached: it is fetched once and reduced to triggers
				// that allow manual execution. A null reply stays null and is fetched again on the
				// next read.
				if (actionTriggers == null)
				{
					actionTriggers = MessagesSender.Instance.GetActionTriggers();

					if (actionTriggers != null)
					{
                        actionTriggers = actionTriggers.Where(t => t.AllowsManualExecution()).ToList();
                    }
				}
				return actionTriggers;
			}
		}

        public List<DorsaTor.Essential.Trigger> TorlarenTriggers
        {
            get
            {
                // A null reply is replaced with an empty list, so the trigger wrapper never
                // receives null and the server is not asked again.
                if (torlarenTriggers == null)
                {
                    torlarenTriggers = MessagesSender.Instance.GetTriggers();
                    if (torlarenTriggers == null)
                        torlarenTriggers = new List<DorsaTor.Essential.Trigger>();
                }
                return torlarenTriggers;
            }
        }

		public List<Schedule> Schedules
		{
			get
			{
				// Lazy fetch with the same null rule as the other caches: a null reply is retried
				// on the next read.
				if (schedules == null)
				{
					schedules = MessagesSender.Instance.GetSchedules();
				}
				return schedules;
			}
		}

		public List<VirtualZoneComposition> VirtualZoneCompositions
		{
			get
			{
				// The lock on this control serialises the first fetch so concurrent readers do not
				// both query. CbWithButtons_addButtonClick overwrites this field without taking
				// the lock.
				lock (this)
				{
					if (virtualZoneCompositions == null)
					{
						virtualZoneCompositions = MessagesSender.Instance.GetVirtualZoneCompositions();
					}
                    return virtualZoneCompositions;
                }
			}
		}

		public List<Calsavex.NIS.Common.Panel> Panels
        {
			get
			{
				lock (this)
				{
					// Same locked lazy fetch as the zone compositions; the panels wrapper receives
					// whatever this returns, null included.
					if (panels == null)
					{
						panels = MessagesSender.Instance.GetPanels();
					}
					return panels;
				}
			}
		}

		public List<NumericVariableBase> Variables
		{
			get
			{
				if (variables == null)
				{
					// Unlocked lazy fetch; the value is passed to every variable wrapper built for
					// a selection.
					variables = MessagesSender.Instance.GetVariables();
				}
				return variables;
			}
		}

		/// <summary>
		/// Expects at least one selected element, since both branches read collectionList[0].
		/// </summary>
		private PropertyDescriptorCollection SelectedElementsProp(List<VisualElement> selectedList)
        {
            // get complete list with property for all objects
            var collectionList = new List<PropertyDescriptorCollection>();
            foreach (var elem in selectedList)
            {
                // if there's no converter then return the type descriptor normally
                var converter = TypeDescriptor.GetConverter(elem);
                // Uses the element's TypeConverter descriptors when the converter supports them;
                // otherwise it falls back to the type-level descriptors of the element's runtime
                // type.
                if (converter == null || converter.GetPropertiesSupported() == false)
                {
                    collectionList.Add(TypeDescriptor.GetProperties(elem.GetType()));
                }
                else
                {
                    collectionList.Add(converter.GetProperties(elem));
                }
            }

            var collection = new PropertyDescriptorCollection(null);

            // With several elements, a descriptor from the first element is kept only if every
            // other element contains it and that element's same-named descriptor carries
            // UserPropertyDescription. The name lookup is case-sensitive.
            if (selectedList.Count > 1)
            {
                // take the props of the first element which all other elements have as well
                foreach (PropertyDescriptor p in collectionList[0])
                {
                    bool add = true;
                    for (int i = 1; i < collectionList.Count; i++)
                    {
                        // For example, if A has Left, Angle and Text and B has Left and Text, only
                        // Left and Text survive this loop. Text is then removed below.
                        if (collectionList[i].Contains(p) == false ||
                            collectionList[i].Find(p.Name, false).Attributes[typeof (UserPropertyDescription)] == null)
                        {
                            add = false;
                        }
                    }

                    if (add)
                    {
                        if (p.Name != ImageDeviceElement.ImageFolderPropertyName
                            || p.Name != NotExistedDeviceElement.ImageFolderPropertyName
                            || AllElementsAreTheSameType(selectedList))
                        {
                            // Text and Name are never offered when more than one element is
                            // selected.
                            if (p.Name != "Text" && p.Name != "Name")
                            {
                                collection.Add(p);
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (PropertyDescriptor p in collectionList[0])
                {
                    // With a single element, every descriptor is kept except the ones named
                    // MyForButtons and Reposition, so those two can appear only for a
                    // multi-selection.
                    if (p.Name != "MyForButtons" && p.Name != "Reposition")
                    {
                        collection.Add(p);
                    }
                }
            }

            return collection;
        }

		private bool AllElementsAreTheSameType(List<VisualElement> selectedList)
		{
			bool result = true;
			// Null, empty and single-element lists count as the same type. Otherwise every
			// element's exact runtime type must equal the first one's; the loop does not stop
			// early, but the result is the same.
			if (selectedList != null && selectedList.Count > 1)
			{
				Type tCheck = selectedList[0].GetType();
				for (int idx = 1; idx < selectedList.Count; idx++)
				{
					if (tCheck != selectedList[idx].GetType())
					{
						result = false;
					}
				}
			}
			return result;
		}

		/* Used to open a file dialog to select a .png image from the computer
         */
		private void SetPicture_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.DefaultExt = ".png";
            // Only .png files can be picked.
            ofd.Filter = "Image (.png)|*.png";

            System.Windows.Forms.DialogResult dlgRes = ofd.ShowDialog();
            if (dlgRes == System.Windows.Forms.DialogResult.OK)
            {
                // A result of -1 is treated as failure and leaves the value untouched; any other
                // number is stored as the property's value.
                long succeed = ConnectionTools.SaveBitmap(ofd.FileName);
                if (succeed != -1)
                {
                    if ((sender as System.Windows.Controls.Button).DataContext is UserProperty userProperty)
                    {
                        userProperty.Value = succeed;
                        // Refreshing the items makes the rows re-read their bindings, so the new
                        // value shows at once.
                        listBox.Items.Refresh();
                    }
                }
            }
        }

        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a border painted with a solid brush opens the picker; its current colour, alpha
            // included, seeds the dialog.
            if (sender is Border && (sender as Border).Background is SolidColorBrush)
            {
                System.Windows.Forms.ColorDialog dlg = new System.Windows.Forms.ColorDialog();

                System.Windows.Media.Color windowsColor = ((sender as Border).Background as SolidColorBrush).Color;

                dlg.Color = System.Drawing.Color.FromArgb(windowsColor.A, windowsColor.R,
                            windowsColor.G, windowsColor.B);
                System.Windows.Forms.DialogResult dlgRes = dlg.ShowDialog();

                if (dlgRes == System.Windows.Forms.DialogResult.OK)
                {
                    if ((sender as Border).DataContext is UserProperty userProperty)
                    {
                        // The chosen colour is converted back channel by channel into a WPF colour
                        // before it is stored.
                        windowsColor = System.Windows.Media.Color.FromArgb(dlg.Color.A, dlg.Color.R,
                            dlg.Color.G, dlg.Color.B);

                        userProperty.Value = windowsColor;
                        listBox.Items.Refresh();
                    }
                }
            }
        }

		/* Opens the images window to add new images for the selected property
         */
		private void Button_NewClick(object sender, RoutedEventArgs e)
        {
			if ((sender as Button).DataContext is UserPropertyWithImages userProperty)
			{
                // Opens the images window with no image preselected and the final flag false; the
                // list is refreshed after it closes whatever the user did.
                var showWindow = new ImagesListWindow(userProperty.ImageDirectoriesList, userProperty.ImagesNames, userProperty.ImagesPath, String.Empty, false);
                Show.DialogWindow(showWindow);
                listBox.Items.Refresh();
			}
		}

		private void Button_EditClick(object sender, RoutedEventArgs e)
		{
            if ((sender as Button).DataContext is UserPropertyWithImages userProperty)
            {
                var selectedImage = userProperty.Value;
                // Preselects the current value by its string form and passes true as the final
                // flag.
                var showWindow = new ImagesListWindow(userProperty.ImageDirectoriesList, userProperty.ImagesNames, userProperty.ImagesPath, selectedImage.ToString(), true);
                Show.DialogWindow(showWindow);
                // Nothing changes unless the window reports AllSet. In that case the wrapper's
                // list is reloaded and the value is taken from the window's name box.
                if (showWindow.AllSet)
                {
					userProperty.RefreshList();
                    userProperty.Value = showWindow.nTextBoxName.Value;

                    foreach (VisualElement ve in selectedList)
                    {
                        IImages IPerFolder = ve as Common.IImages;
                        if (IPerFolder != null)
                        {
                            // The new folder name is pushed to every selected element that
                            // implements IImages. Each element in the selection, image or not, is
                            // reselected.
                            IPerFolder.ImageFolder = userProperty.Value.ToString();
						}
						ve.Select();
					}
				}
            }
        }

        private void Button_FieldClick(object sender, RoutedEventArgs e)
        {
            if ((sender as System.Windows.Controls.Button).DataContext is UserPropertyWithFields userProperty)
            { 
                // The current value is passed as a field list, or as null if it is not one.
                // Nothing is assigned back after the dialog closes.
                FieldListWindow wnd = new FieldListWindow(userProperty.PossibleFields, userProperty.Value as List<Calsavex.NIS.Common.Field>);
                Show.DialogWindow(wnd);
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ((sender as System.Windows.Controls.TextBox).DataContext is UserProperty userProperty)
            {
                // Reads the text from the event's original source, not from the sender.
                string val = ((System.Windows.Controls.TextBox)e.OriginalSource).Text;
                // Assigns only when the text differs, so an unchanged text does not raise another
                // change. A value that is not a string compares as null, so it is always
                // overwritten; for example an int 5 against "5" is replaced.
                if ((userProperty.Value as string) != val)
                {
                    userProperty.Value = val;
                }
            }
        }

        /* Analize value after font and font colors selection 
         */
        private void ButtonFont_Click(object sender, RoutedEventArgs e)
        {
            // Acts only when the current value is a Font; with any other value the dialog never
            // opens.
            if ((sender as System.Windows.Controls.Button).DataContext is UserPropertyWithFont userProperty)
            {
                System.Windows.Forms.FontDialog fs = new System.Windows.Forms.FontDialog();
				fs.ShowColor = true;
                fs.AllowScriptChange = false;
                fs.ShowEffects = true;
                if (userProperty.Value is Calsavex.NIS.Common.BaseClasses.Font)
                {
                    Calsavex.NIS.Common.BaseClasses.Font n = userProperty.Value as Calsavex.NIS.Common.BaseClasses.Font;

                    // Builds a drawing style by OR-ing one flag per set option; for example Bold
                    // and underline give Bold | Underline.
                    System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;

                    if (n.Italic == true)
                    {
                        style = style | System.Drawing.FontStyle.Italic;
                    }

                    if (n.Bold == true)
                    {
                        style = style | System.Drawing.FontStyle.Bold;
                    }

                    if (n.strikeline == true)
                    {
                        style = style | System.Drawing.FontStyle.Strikeout;
                    }

                    if (n.underline == true)
                    {
                        style = style | System.Drawing.FontStyle.Underline;
                    }

					// The dialog is seeded with the current family, size, style and colour. This
					// construction runs before the try block below.
					fs.Font = new System.Drawing.Font(n.Family, n.Size, style);

                    fs.Color = Tools.MediaToDrawing(n.FontColorMedia);

                    try
                    {
                        // Any result other than Cancel is taken as acceptance.
                        if (fs.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
                        {
                            // The dialog's colour is copied one channel at a time into a WPF
                            // colour, keeping alpha.
                            System.Windows.Media.Color colorRGBA = new System.Windows.Media.Color();
                            colorRGBA.A = fs.Color.A;
                            colorRGBA.R = fs.Color.R;
                            colorRGBA.G = fs.Color.G;
                            colorRGBA.B = fs.Color.B;

                            bool strikeOut = fs.Font.Strikeout;
                            bool underline = fs.Font.Underline;

                            userProperty.Value = new Calsavex.NIS.Common.BaseClasses.Font(fs.Font.FontFamily.Name, fs.Font.Size, fs.Font.Bold, fs.Font.Italic, colorRGBA, strikeOut, underline);
                        }
                    }
                    catch (Exception ex)
                    {
						// If showing the dialog or reading its result throws, the value is reset
						// to Arial 15, not bold, not italic, black, and the exception is written
						// to the log file.
						userProperty.Value = new Calsavex.NIS.Common.BaseClasses.Font(new System.Windows.Media.FontFamily("Arial"), (float)(15), false, false, System.Windows.Media.Colors.Black);
                        Utilities.LogsTools.AddLogToFile("Font not changed " + ex.ToString());
                    }
                }
            }
		}

		private void ButtonLEFT_Click(object sender, RoutedEventArgs e)
		{
			// Needs two or more elements. All left edges move to the smallest Left; for example
			// Lefts of 10 and 40 both become 10.
			if (selectedList.Count > 1)
			{
				FirePropertyIsChangingEvent();
				var units = selectedList;
				var LeftProperty = units.Select(xx => xx.Left).Min();
				foreach (VisualElement unit in units)
				{
					unit.Left = LeftProperty;
					unit.Select();
				}
			}
		}

        private void ButtonTOP_Click(object sender, RoutedEventArgs e)
		{
			if (selectedList.Count > 1)
			{
				// Same as left alignment: every Top becomes the smallest Top in the selection.
				FirePropertyIsChangingEvent();
				var units = selectedList;
				var TopProperty = units.Select(xx => xx.Top).Min();
				foreach (VisualElement unit in units)
				{
					unit.Top = TopProperty;
					unit.Select();
				}
			}
		}

        private void ButtonRight_Click(object sender, RoutedEventArgs e)
		{
			if (selectedList.Count > 1)
			{
				FirePropertyIsChangingEvent();
				var units = selectedList;
				// Right edges align to the largest Left + Width. For example, (Left 10, Width 30)
				// and (Left 50, Width 20) give 70, so the first element moves to Left 40 and the
				// second stays at 50.
				var RightProperty = units.Select(xx => xx.Left + xx.Width).Max();
				foreach (VisualElement unit in units)
				{
					unit.Left = RightProperty - unit.Width;
					unit.Select();
				}
			}
		}

        private void ButtonDOWN_Click(object sender, RoutedEventArgs e)
		{
			if (selectedList.Count > 1)
			{
				FirePropertyIsChangingEvent();
				var units = selectedList;
				// Bottom edges align to the largest Top + Height, and each Top becomes that value
				// minus the element's own Height.
				var DownProperty = units.Select(xx => xx.Top + xx.Height).Max();
				foreach (VisualElement unit in units)
				{
					unit.Top = DownProperty - unit.Height;
					unit.Select();
				}
			}
		}

        private void ButtonSetClick(object sender, RoutedEventArgs e)
        {
            if ((sender as System.Windows.Controls.Button).DataContext is UserPropertyWithRestart userProperty)
            {
                System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
                ofd.DefaultExt = ".png";
                ofd.Filter = "Image (.png)|*.png";

                System.Windows.Forms.DialogResult dlgRes = ofd.ShowDialog();
                if (dlgRes == System.Windows.Forms.DialogResult.OK)
                {
                    // Same pick-and-save flow as SetPicture_Click, but a successful id is wrapped
                    // in an ImageIndexElement.
                    long succeed = ConnectionTools.SaveBitmap(ofd.FileName);
                    if (succeed != -1)
                    {
                        userProperty.Value = new ImageIndexElement(succeed);
                        listBox.Items.Refresh();
                    }
                }
            }
        }

        private void ButtonDefaultClick(object sender, RoutedEventArgs e)
        {
            if ((sender as System.Windows.Controls.Button).DataContext is UserPropertyWithRestart userProperty)
            {
                // The parameterless ImageIndexElement is the value stored to reset this property.
                userProperty.Value = new ImageIndexElement();
                listBox.Items.Refresh();
            }
        }

        //order settings for devices with pin required orders
        private void ButtonOrderSetting_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).DataContext is UserPopertyWithOrderSettings userProperty)
            {
                // Settings are applied only when the dialog returns true; closing it any other way
                // leaves the orders as they were.
                var showWindow = new OrderSettingsConfigurationWindow(userProperty.GetPossibleOrders, userProperty.GetSettingOrder);
                var result = showWindow.ShowDialog();
                if (result == true)
                {
                    userProperty.SetOrders(showWindow.orderSettings);
                }
            }
        }

        private void CbWithButtons_addButtonClick(Object sender, EventArgs e)
		{
			var gui = sender as CbWithButtons;
			var obj = gui.DataContext;
			if (obj is UserPropertyWithVirtualZoneCompositions)
			{
				(obj as UserPropertyWithVirtualZoneCompositions).OpenConfigurationWindowForVirtualZone();
				virtualZoneCompositions = MessagesSender.Instance.GetVirtualZoneCompositions();
				gui.MyItemSource = virtualZoneCompositions;
				// The index is sent through -1 and back so it is set afresh against the new list.
				// The same position is kept, not necessarily the same item.
				var idx = gui.SelectedIndex;
				gui.SelectedIndex = -1;
				gui.SelectedIndex = idx;
			}
		}

        private void RepositionInHorizontalAxis(double value)
		{
			foreach (VisualElement unit in selectedList)
			{
				// Scales positions from the canvas origin rather than shifting them, so elements
				// further right move more: with factor 1.01, Left 200 becomes 202 and Left 500
				// becomes 505.
				unit.Left *= value;
				// VirtualZone and ZoneElement instances are moved but not reselected.
				if (!(unit is VirtualZone) && !(unit is ZoneElement))
					unit.Select();
			}
		}

       private void RepositionInVerticalAxis(double value)
		{
			foreach (VisualElement unit in selectedList)
			{
				unit.Top *= value;
				if (!(unit is VirtualZone) && !(unit is ZoneElement))
					unit.Select();
			}
		}

		private void leftRepositionRepeatButton_Click(object sender, RoutedEventArgs e)
        {
            var promileScale = ((sender as System.Windows.Controls.Primitives.RepeatButton).DataContext as UserPropertyWithReposition).HorizontalPromileScale;
            // The scale is in thousandths: a HorizontalPromileScale of 10 gives a factor of 0.99,
            // that is 1% closer to the left edge.
            double value = 1 - promileScale/1000.0;
            // The whole move is refused, and no event is raised, if any element would end up
            // outside the canvas.
            if(CanRepositionInLeft(value))
            {
                FirePropertyIsChangingEvent();
                RepositionInHorizontalAxis(value);
            }
		}

		private void rightRepositionRepeatButton_Click(object sender, RoutedEventArgs e)
        {
            var promileScale = ((sender as System.Windows.Controls.Primitives.RepeatButton).DataContext as UserPropertyWithReposition).HorizontalPromileScale;
            // A scale of 10 gives a factor of 1.01, moving every element 1% further from the left
            // edge.
            double value = 1 + promileScale / 1000.0;
			if (CanRepositionInRight(value))
			{
				FirePropertyIsChangingEvent();
				RepositionInHorizontalAxis(value);
			}
		}

		private void downRepositionRepeatButton_Click(object sender, RoutedEventArgs e)
        {
            var promileScale = ((sender as System.Windows.Controls.Primitives.RepeatButton).DataContext as UserPropertyWithReposition).VerticalPromileScale;
            // Down uses the vertical scale with 1 + scale/1000, the same way right does
            // horizontally.
            double value = 1 + promileScale/1000.0;
			if (CanRepositionInDown(value))
			{
				FirePropertyIsChangingEvent();
				RepositionInVerticalAxis(value);
			}
		}

		private void upRepositionRepeatButton_Click(object sender, RoutedEventArgs e)
        {
            var promileScale = ((sender as System.Windows.Controls.Primitives.RepeatButton).DataContext as UserPropertyWithReposition).VerticalPromileScale;
            // Up uses 1 - scale/1000 on Top, mirroring left.
            double value = 1 - promileScale / 1000.0;
            if (CanRepositionInUp(value))
            {
                FirePropertyIsChangingEvent();
                RepositionInVerticalAxis(value);
            }
        }

        private bool CanRepositionInLeft(double value)
        {
            // Every scaled Left must stay strictly above 0. An element already at Left 0 blocks
            // every further left move, since 0 times the factor stays 0.
            return selectedList.Select(x => x.Left * value).Min() > 0;
        }

        private bool CanRepositionInRight(double value)
        {
            // The largest scaled right edge must fit the canvas width. For example, on a width of
            // 1000, Left 900 with Width 95 at factor 1.01 gives 909 + 95 = 1004, so the move is
            // refused.
            return selectedList.Select(x => x.Left * value + x.Width).Max() <= selectedList.GetCanvasSize().Width;
        }

        private bool CanRepositionInDown(double value)
        {
            // Same check vertically: the scaled Top plus Height of every element must stay within
            // the canvas height.
            return selectedList.Select(x => x.Top * value + x.Height).Max() <= selectedList.GetCanvasSize().Height;
        }

        private bool CanRepositionInUp(double value)
        {
            // Every scaled Top must stay strictly above 0, so an element at Top 0 blocks upward
            // moves.
            return selectedList.Select(x => x.Top * value).Min() > 0;
        }

        private void btChangeType_Click(object sender, RoutedEventArgs e)
		{
			// The device picker is opened in single-selection mode, and the change runs only when
			// the dialog returns true.
			SelectDeviceWindow sdw = new SelectDeviceWindow(new Controls.Devices(false, SelectionMethod.Single, Visibility.Visible), "Select a new element");
			bool? result = sdw.ShowDialog();
			if (result == true)
				ChangeType_Click(sdw.NewSelectedViusalElements);
		}

		private void ChangeType_Click(List<VisualElement> listVisualElements)
		{
            Stopwatch watch = new Stopwatch();
            watch.Start();
            // Nothing happens, and no event is raised, when either the selection or the picked
            // list is null or empty.
            if(selectedList != null && selectedList.Count > 0 && listVisualElements != null && listVisualElements.Count > 0)
            {
                List<VisualElement> lstResult = new List<VisualElement>();

                // Only the first picked element is used as the template for every replacement.
                VisualElement newElement = listVisualElements[0];                

                foreach(var item in selectedList)
                {
                    Stopwatch w = new Stopwatch();
                    w.Start();
                    // Builds one replacement per selected element, keeping selection order; the
                    // timings are only written to the console.
                    var result =  ChangePropertiesNewVisualElement(newElement, item);
                    System.Console.WriteLine("dfddfsfddf  " + w.ElapsedMilliseconds);
                    w.Stop();
                    lstResult.Add(result);
                }
                if(lstResult != null && lstResult.Count > 0)
                {
                    FireChangeTypeOccuredEvent(lstResult);
                }
            }
            System.Console.WriteLine("after change type " + watch.ElapsedMilliseconds);
            watch.Stop();
		}

        /// <summary>
        /// This method clones newElement and takes the position and the Id of selectedElement.
        /// </summary>                
        private VisualElement ChangePropertiesNewVisualElement(VisualElement newElement, VisualElement selectedElement)
        {
            // The clone keeps the old element's Left, Top and Id, so it takes its place and
            // identity. Width, Height and every other value come from the template. WPFElement is
            // cleared so the replacement carries no visual object from the template.
            var resultElement = Cloner.CloneObject<VisualElement>(newElement);
            //Update position by old element
            resultElement.Left = selectedElement.Left;
            resultElement.Top = selectedElement.Top;
            resultElement.WPFElement = null;
            resultElement.Id = selectedElement.Id;

            return resultElement;
        }

		/// <summary>
		/// Method for ordering newly set Prop properties. Meant to be used for adding anything with certain order.
		/// Now set for the Text property to be after the Angle property
		/// </summary>
		/// <param name="properties">List of UserProperty to be sorted</param>
		private static void SortProperties(List<UserProperty> properties)
		{
			// Rows are matched by their translated description, and only the first match of each
			// is used. Nothing moves when either Text or Angle is missing.
			int textIndex = properties.FindIndex(p => p.Description == Translation.dictionary.Instance["Text"]);
			if (textIndex >= 0)
			{
				int angleIndex = properties.FindIndex(p => p.Description == Translation.dictionary.Instance["Angle"]);
				if (angleIndex >= 0)
				{
					if (textIndex - angleIndex != 1)
					{
						// For example, [Text, A, Angle, B] has Text at 0 and Angle at 2: inserting
						// at 3 and then removing index 0 gives [A, Angle, Text, B]. For [Angle, B,
						// Text], inserting at 1 shifts the old Text to index 3, which is then
						// removed, giving [Angle, Text, B].
						properties.Insert(angleIndex + 1, properties[textIndex]);
						if (textIndex < angleIndex)
							properties.RemoveAt(textIndex);
						else
							properties.RemoveAt(textIndex + 1);
					}
				}
			}
		}

		private void Button_Remove(object sender, RoutedEventArgs e)
        {
            if ((sender as System.Windows.Controls.Button).DataContext is UserPropertyWithImages userProperty)
            {
                // When CanRemove is false, only an error message naming the value is shown.
                if (userProperty.CanRemove)
                {
                    if (MessageWindow.Show(Translation.dictionary.Instance["Are you sure you want to delete element"] + " " + userProperty.Value.ToString(),
                        Translation.dictionary.Instance["Warning"], MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // After the Yes answer, a folder removal request is sent for each selected
                        // element that implements IImages, using that element's path and folder.
                        // Several elements sharing one folder send several requests.
                        foreach (VisualElement ve in selectedList)
                        {
                            IImages IPerFolder = ve as Common.IImages;
                            if (IPerFolder != null)
                            {
                                String elementImageFolder = IPerFolder.ImageFolder;

                                MessagesSender.Instance.RemoveBitmapDeviceFolder(new BitmapDevicePacket(IPerFolder.ImagePath, elementImageFolder, string.Empty));
								ve.Select();
							}
                        }

                        // The wrapper's list is refreshed once, after all removal requests have
                        // been sent.
                        userProperty.refreshListOnRemove();
                    }
                }
                else
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Cannot remove element"] + " " + userProperty.Value.ToString(), Translation.dictionary.Instance["Error"]);
                }
            }
        }

        private void Button_PreviewClick(object sender, RoutedEventArgs e)
        {
            if ((sender as System.Windows.Controls.Button).DataContext is UserPropertyWithImages userProperty)
            {
                var selectedImage = userProperty.Value;
                // The same images window is used read-only in style: the current value is
                // preselected, the final flag is false and nothing is written back.
                Show.DialogWindow(new ImagesListWindow(userProperty.ImageDirectoriesList, userProperty.ImagesNames, userProperty.ImagesPath, selectedImage.ToString(), false));
            }
        }
    }
}
