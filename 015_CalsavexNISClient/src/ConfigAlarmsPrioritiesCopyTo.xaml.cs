/*
 * Copies one element's alarm setup (log priorities, font colours and alert voice) onto other
 * chosen elements of the same type, collecting the results in a list the caller owns. The
 * constructor fills a checkable tree with the elements and removes checkboxes from every type
 * except the given one. It also keeps the source log priorities and a reference to the caller's
 * list. On save, each checked element gets a new ElementPriority built from the source log types.
 * Depending on the options, existing priorities or colours are taken from pending entries in the
 * list or from the current client settings. The entry then replaces that element's item in the
 * list or is appended to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Locale = Translation.dictionary;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for ConfigAlarmsPrioritiesCopyTo.xaml
    /// </summary>
    public partial class ConfigAlarmsPrioritiesCopyTo : ToolWindowBase
    {
        /// <summary>
        /// Enumerated as LogPriority in buttonSave_Click, so every item must be a LogPriority or
        /// the cast fails.
        /// </summary>
        System.Collections.IEnumerable logTypes;
        /// <summary>
        /// Holds the same list object as the caller's argument, so the Add calls and index
        /// replacements in buttonSave_Click change the caller's list.
        /// </summary>
        List<ElementPriority> lNewPriorities;
        VoiceSetting SelectedVoice;

        public ConfigAlarmsPrioritiesCopyTo(System.Collections.Generic.List<AppObject> lElementsWithType, Type elementType, System.Collections.IEnumerable lgTypes
            , VoiceSetting vs, ref List<ElementPriority> newLAppObjectsPriorities)
        {
            InitializeComponent();

            SelectedVoice = vs;
            // With no voice given, the global alert voice is used as the source voice.
            if (SelectedVoice == null)
            {
                SelectedVoice = ClientSide.Instance.AlertVoice;
            }

            Title = Locale.Instance["Choose elements:"];

            buttonOK.Content = Locale.Instance["OK"];
            buttonCancel.Content = Locale.Instance["Cancel"];

            prioritiesCheckTextBlock.Text = Locale.Instance["Priorities"];
            colorsCheckTextBlock.Text = Locale.Instance["Colors"];
            AlarmVoiceCheckTextBlock.Text = Translation.Texts.AlertVoice;

            selectedTypeNAppObjectsTree.Init(lElementsWithType, true, true,elementType);

            // Only elements of elementType stay selectable; elements of other types remain in the
            // tree without checkboxes.
            foreach (var type in lElementsWithType.Select(x => x.GetType()).Where(x => x != elementType))
            {
                selectedTypeNAppObjectsTree.HideCheckBoxes(type);
            }
            selectedTypeNAppObjectsTree.SetHasCheckUncheckAll(true);
            selectedTypeNAppObjectsTree.ExpandAllTree();

            logTypes = lgTypes;
            lNewPriorities = newLAppObjectsPriorities;
        }

        /// <summary>
        /// Marks the wheel event handled on the inner control and raises a fresh MouseWheel event
        /// on its parent, so an enclosing scroller still scrolls.
        /// </summary>
        private void element_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;

                var parent = ((Control)sender).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }

        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            var copyPriorities = copyPrioritiesCheckBox.IsChecked.Value;
            var copyColors = copyColorsCheckBox.IsChecked.Value;
            var copyAlarmVoice = copyAlarmVoiceCheckBox.IsChecked.Value;

            // At least priorities or colours must be chosen, and the voice option alone is not
            // enough; a visible border flags this until a checkbox handler resets it.
            if (!copyPriorities && !copyColors)
            {
                checkBorder.BorderThickness = new Thickness(1);
                return;
            }

            foreach (var elemID in selectedTypeNAppObjectsTree.GetListSelectedItem(true))
            {
                ElementPriority elemPriority = null;
                // Without the voice option the entry gets the global alert voice, not the
                // element's previous voice.
                if (copyAlarmVoice)
                {
                    elemPriority = new ElementPriority(elemID, SelectedVoice);
                }
                else 
                {
                    elemPriority = new ElementPriority(elemID, ClientSide.Instance.AlertVoice); 
                }
                
                foreach (LogPriority logType in logTypes)
                {
                     // When both priorities and colours are copied, each source LogPriority is
                     // deep-cloned, so later edits to the source do not reach the copies.
                     if (copyPriorities && copyColors)
	                    {
		                    var lgP = Cloner.CloneBinary<LogPriority>(logType);
                            elemPriority.Add(lgP);
	                    }
                    else
                    {
                        // Pending entries already in the caller's list take precedence over the
                        // saved client settings.
                        var newElement = lNewPriorities.Where(xx => xx.ElementID == elemID).Select(xx => xx).ToList();
                        if (newElement.Count > 0)
		                {
			                if (copyPriorities)
			                {
                                // The break means only the first existing LogPriority is used for
                                // every log type. For example, with sources A (priority 2, red)
                                // and B (priority 3, blue) and a first existing colour of green,
                                // copying priorities gives A(2, green) and B(3, green).
                                foreach (var elementsFromList in newElement[0].ElementPriorities)
	                                {
                                        var lgP = new LogPriority(logType.Ltype, logType.Priority, elementsFromList.FontColorString);
                                        elemPriority.Add(lgP);
                                        break;
                                    }
			                }
                            if (copyColors)
			                {
				                foreach (var elementsFromList in newElement[0].ElementPriorities)
				                {
                                    var lgP = new LogPriority(logType.Ltype, elementsFromList.Priority, logType.FontColorString);
					                elemPriority.Add(lgP);
					                break;
				                }
			                }
		                }
                        else
                        {
                            // With no pending entry for the element, its current saved settings
                            // supply the priority or colour that is kept.
                            var notInNewElementsButIn = ClientSide.Instance.ElementPriorities.Where(xx=>xx.ElementID == elemID).Select(xx => xx).ToList();
                            if (notInNewElementsButIn.Count > 0)
                            {
                                if (copyPriorities)
                                {
                                    foreach (var elementsFromList in notInNewElementsButIn[0].ElementPriorities)
                                    {
                                        var lgP = new LogPriority(logType.Ltype, logType.Priority, elementsFromList.FontColorString);
                                        elemPriority.Add(lgP);
                                        break;
                                    }
                                }
                                if (copyColors)
                                {
                                    foreach (var elementsFromList in notInNewElementsButIn[0].ElementPriorities)
                                    {
                                        var lgP = new LogPriority(logType.Ltype, elementsFromList.Priority, logType.FontColorString);
                                        elemPriority.Add(lgP);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // With no existing entry anywhere, copying only priorities uses
                                // the default log font colour, and copying only colours uses
                                // priority "5".
                                if (copyPriorities)
                                {
                                    var lgP = new LogPriority(logType.Ltype, logType.Priority, Log.defaultFontColor.ToString());
                                    elemPriority.Add(lgP);
                                }
                                if (copyColors)
                                {
                                    var lgP = new LogPriority(logType.Ltype, "5", logType.FontColorString);
                                    elemPriority.Add(lgP);
                                }                               
                            }
                        }    
                    }
                }

                // Replaces an existing entry for the same element in place, otherwise appends one.
                // This keeps at most one entry per element from this method.
                var alreadyAppObject = false;
                foreach (var newAppObject in lNewPriorities)
                {
                    if (newAppObject.ElementID == elemPriority.ElementID)
                    {
                        var idx = lNewPriorities.IndexOf(newAppObject);
                        if (idx != -1)
                        {
                            lNewPriorities[idx] = elemPriority;
                            alreadyAppObject = true;
                            // Setting an item by index changes the list's version, so continuing
                            // the foreach after it would throw; the break ends the loop first.
                            break;
                        }
                    }
                }
                if (!alreadyAppObject)
                {
                    lNewPriorities.Add(elemPriority);
                }
            }
            // The window closes only after every selected element has been written to the list.
            DoClose();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Clears the warning border set when neither priorities nor colours were chosen.
            checkBorder.BorderThickness = new Thickness(0);
        }

        private void copyAlarmVoiceCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            checkBorder.BorderThickness = new Thickness(0);
        }
    }
}
