/*
 * Checks that the reaction editor control being shown has every field its action needs, and
 * returns the translated message for the first missing or invalid one. IsValid tests the control's
 * concrete type in a fixed else-if chain, so only the first matching branch runs. Inside a branch
 * the checks run in order and stop at the first failure. Some controls are read through their own
 * check methods, some straight from their combo boxes and visibility, and the two element-change
 * editors through their view models. An empty string means nothing failed; it is also the result
 * for a null control or for a type that no branch names.
 */
using Calsavex.NIS.Common;
using System;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Stateless; every message is looked up in the translation dictionary, keyed by the text shown
    /// here.
    /// </summary>
    public static class CommandReactionWindowValidation
    {
        /// <summary>
        /// Sprawdzenie wszystkich wymaganych pól dla zasadności akcji
        /// </summary>
        public static string IsValid(UserControl selectedCommandControl)
        {
            // A null control skips every branch and yields the empty string, the same result as a
            // control that passes all checks.
            if (selectedCommandControl != null)
            {
                #region EmailCommandControl
                if (selectedCommandControl is EmailCommandControl)
                {
                    // Checks run in the order recipients, server, subject, login, password, and
                    // only the first failure is reported. For example, a form missing both the
                    // server and the password shows just the server message.
                    EmailCommandControl cc = selectedCommandControl as EmailCommandControl;
                    if (!cc.check_If_List_Contains_at_least_one_mail())
                    {
                        return Translation.dictionary.Instance["At least one mail is required to specify"];
                    }
                    if (cc.IsSerwerEmpty())
                    {
                        return Translation.dictionary.Instance["The name of server is required"];
                    }
                    if (cc.IsSubjectEmpty())
                    {
                        return Translation.dictionary.Instance["E-mail subject is required"];
                    }
                    if (cc.IsLoginEmpty())
                    {
                        return Translation.dictionary.Instance["Login required"];
                    }
                    if (cc.IsPasswordEmpty())
                    {
                        return Translation.dictionary.Instance["Password required"];
                    }
                }
                #endregion
                #region AppCommandControl

                else if (selectedCommandControl is AppCommandControl)
                {
                    // The app-type combo must have a value first, because the later branches cast
                    // SelectedValue to Tuple<ApplicationReactionType, string> and read its Item1.
                    if ((selectedCommandControl as AppCommandControl).nCBAppType.SelectedValue == null)
                    {
                        return Translation.dictionary.Instance["Command kind is not selected"];
                    }
                    // When the operator-or-group panel is visible, only the target checks below
                    // run. Because of the else-if chain, the audio, default-settings, screenshot
                    // and printing checks apply only while that panel is hidden.
                    if ((selectedCommandControl as AppCommandControl).SPOperatorOrGroup.Visibility == System.Windows.Visibility.Visible)
                    {
                        // If no target is chosen, nothing is reported for it.
                        if ((selectedCommandControl as AppCommandControl).nCBTarget.SelectedItem != null)
                        {
                            // The target is compared with the translated "Group" and "Operator"
                            // strings, so the combo items must be those same translated texts. Any
                            // other item passes with no further check.
                            if ((string)((selectedCommandControl as AppCommandControl).nCBTarget.SelectedItem) == Translation.dictionary.Instance["Group"])
                            {
                                if ((selectedCommandControl as AppCommandControl).nCBOperatorOrGroup.SelectedItem == null)
                                {
                                    return Translation.dictionary.Instance["Group is not selected"];
                                }
                            }
                            else if ((string)((selectedCommandControl as AppCommandControl).nCBTarget.SelectedItem) == Translation.dictionary.Instance["Operator"])
                            {
                                if ((selectedCommandControl as AppCommandControl).nCBOperatorOrGroup.SelectedItem == null)
                                {
                                    return Translation.dictionary.Instance["Operator is not selected"];
                                }
                            }
                        }
                    }
                    else if (((Tuple<ApplicationReactionType, string>)(selectedCommandControl as AppCommandControl).nCBAppType.SelectedValue).Item1 == ApplicationReactionType.PlayAudioFile)
                    {
                        // A visible audio path message label is what marks the chosen file as
                        // unacceptable; only the label's visibility is read, not the path itself.
                        if ((selectedCommandControl as AppCommandControl).labelAudioPathMessage.Visibility == System.Windows.Visibility.Visible)
                        {
                            return Translation.dictionary.Instance["The correct file is required"];
                        }
                    }
                    else if (((Tuple<ApplicationReactionType, string>)(selectedCommandControl as AppCommandControl).nCBAppType.SelectedValue).Item1 == ApplicationReactionType.SetDefaultSettings)
                    {
                        // The panel and settings-element pickers are checked only while they are
                        // shown, so a hidden picker with no selection is accepted.
                        if ((selectedCommandControl as AppCommandControl).nCBPanel.Visibility == System.Windows.Visibility.Visible)
                        {
                            if ((selectedCommandControl as AppCommandControl).nCBPanel.SelectedItem == null)
                            {
                                return Translation.dictionary.Instance["Panel is not selected"];
                            }
                        }
                        if ((selectedCommandControl as AppCommandControl).nCBDefaultSettingsControl.Visibility == System.Windows.Visibility.Visible)
                        {
                            if ((selectedCommandControl as AppCommandControl).nCBDefaultSettingsControl.SelectedItem == null)
                            {
                                return Translation.dictionary.Instance["Element is not selected"];
                            }
                        }
                    }
                    else if (((Tuple<ApplicationReactionType, string>)(selectedCommandControl as AppCommandControl).nCBAppType.SelectedValue).Item1 == ApplicationReactionType.Screenshot)
                    {
                        // For a screenshot, only the panel picker matters, and only when it is
                        // visible.
                        if ((selectedCommandControl as AppCommandControl).nCBPanel.Visibility == System.Windows.Visibility.Visible)
                        {
                            if ((selectedCommandControl as AppCommandControl).nCBPanel.SelectedItem == null)
                            {
                                return Translation.dictionary.Instance["Panel is not selected"];
                            }
                        }
                    }
                    else if (((Tuple<ApplicationReactionType, string>)(selectedCommandControl as AppCommandControl).nCBAppType.SelectedValue).Item1 == ApplicationReactionType.PrintFrom)
                    {
                        // The same visible-and-empty panel test as above, written as one
                        // condition.
                        if ((selectedCommandControl as AppCommandControl).nCBPanel.Visibility == System.Windows.Visibility.Visible && (selectedCommandControl as AppCommandControl).nCBPanel.SelectedItem == null)
                        {
                            return Translation.dictionary.Instance["Panel is not selected"];
                        }
                        // wydruk
                        if ((selectedCommandControl as AppCommandControl).nCBPrinter.SelectedItem == null)
                        {
                            return Translation.dictionary.Instance["Printer is not selected"];
                        }
                        // A printer entry is always required. Unless that entry is the translated
                        // "SetDefaultPrinter" text, a specific printer must also be picked in
                        // nCBPrinterSelection. For example, choosing the default-printer entry
                        // passes with the second combo empty, while any other entry with an empty
                        // second combo fails. Both failures report the same message.
                        if ((string)((selectedCommandControl as AppCommandControl).nCBPrinter.SelectedItem) != Translation.dictionary.Instance["SetDefaultPrinter"] &&
                            (selectedCommandControl as AppCommandControl).nCBPrinterSelection.SelectedItem == null)
                        {
                            return Translation.dictionary.Instance["Printer is not selected"];
                        }
                    }
                }
                #endregion
                #region DeviceCommandControl
                else if (selectedCommandControl is DeviceCommandControl)
                {
                    // Checks run in the order device, command kind, data, audio choice, message,
                    // subscription. A false result from checkIfDataIsValid is always reported with
                    // the too-short PIN message.
                    DeviceCommandControl cc = selectedCommandControl as DeviceCommandControl;
                    if (cc.IsSystemEmpty())
                    {
                        return Translation.dictionary.Instance["Device is not selected"];
                    }
                    if (cc.IsCommandEmpty())
                    {
                        return Translation.dictionary.Instance["Command kind is not selected"];
                    }
                    if (!cc.checkIfDataIsValid())
                    {
                        return Translation.dictionary.Instance["Pin code is too short"];
                    }
                    if (!cc.IsChooseAudio())
                    {
                        return Translation.dictionary.Instance["NoneElementIsSelected"];
                    }
                    if (!cc.IsUniteMessageAdded())
                    {
                        return Translation.dictionary.Instance["MessageNotAdded"];
                    }
                    if (!cc.IsUniteSubscriptionAdded())
                    {
                        return Translation.dictionary.Instance["SubscriptionNotAdded"];
                    }
                }
                #endregion
                #region ExecuteOrderCommandControl
                else if (selectedCommandControl is ExecuteOrderCommandControl)
                {
                    // The control computes a single result value, and this switch only maps it to
                    // a message. Any value not listed, including a passing one, leaves the switch
                    // and reaches the empty string at the end.
                    ExecuteOrderValidationResult result = (selectedCommandControl as ExecuteOrderCommandControl).GetValidationResult();
                    switch (result)
                    {
                        case ExecuteOrderValidationResult.PIN_TO_SHORT:
                            return Translation.dictionary.Instance["Pin code is too short"];
                        case ExecuteOrderValidationResult.ORDER_NOT_SELECTED:
                            return Translation.dictionary.Instance["OrderNotSelected"];
                        case ExecuteOrderValidationResult.NONE_ELEMENT_SELECTED:
                            return Translation.dictionary.Instance["NoneElementIsSelected"];
                        case ExecuteOrderValidationResult.NONE_MESSAGE_ADDED:
                            return Translation.dictionary.Instance["MessageNotAdded"];
                        case ExecuteOrderValidationResult.NONE_SUBSCRIPTION_ADDED:
                            return Translation.dictionary.Instance["SubscriptionNotAdded"];
                        default:
                            break;
                    }
                }
                #endregion

                #region GenerateRaportCommandControl
                else if (selectedCommandControl is GenerateRaportCommandControl)
                {
                    // The output format (PDF or CSV) is checked first, then the time filter, then
                    // the remaining filter.
                    GenerateRaportCommandControl cc = selectedCommandControl as GenerateRaportCommandControl;
                    if (cc.IsPDForCSVnotCheck())
                    {
                        return Translation.dictionary.Instance["ChoosePDForCSV"];
                    }
                    if (cc.IsTimeFilterNotChoose())
                    {
                        return Translation.dictionary.Instance["ChooseTimeFilter"];
                    }
                    if (cc.IsFilterNotChoose())
                    {
                        return Translation.dictionary.Instance["ChooseFilter"];
                    }
                }
                #endregion
                #region AddProgramAlarmControl
                else if (selectedCommandControl is AddProgramAlarmControl)
                {
                    // The only requirement here is that an element has been chosen.
                    if ((selectedCommandControl as AddProgramAlarmControl).IsElementNotChoose())
                    {
                        return Translation.dictionary.Instance["ChooseElement"];
                    }
                }
                #endregion
                #region AddAlarmControl
                else if (selectedCommandControl is AddAlarmControl)
                {
                    // The alarm name is required first. The target checks after it repeat the
                    // group/operator rule from the app branch against the same translated strings,
                    // but here they run with no visibility condition.
                    if ((selectedCommandControl as AddAlarmControl).isEmptyNameAlarm())
                    {
                        return Translation.dictionary.Instance["The name of alarm is required"];
                    }
                    if ((selectedCommandControl as AddAlarmControl).nCBTarget.SelectedItem != null)
                    {
                        if ((string)((selectedCommandControl as AddAlarmControl).nCBTarget.SelectedItem) == Translation.dictionary.Instance["Group"])
                        {
                            if ((selectedCommandControl as AddAlarmControl).nCBOperatorOrGroup.SelectedItem == null)
                            {
                                return Translation.dictionary.Instance["Group is not selected"];
                            }
                        }
                        else if ((string)((selectedCommandControl as AddAlarmControl).nCBTarget.SelectedItem) == Translation.dictionary.Instance["Operator"])
                        {
                            if ((selectedCommandControl as AddAlarmControl).nCBOperatorOrGroup.SelectedItem == null)
                            {
                                return Translation.dictionary.Instance["Operator is not selected"];
                            }
                        }
                    }

                }
                #endregion
                #region SMSCommandControl
                else if (selectedCommandControl is SMSCommandControl)
                {
                    // Only the phone number is checked; other SMS fields are not validated here.
                    if ((selectedCommandControl as SMSCommandControl).IsPhoneNumberEmpty())
                    {
                        return Translation.dictionary.Instance["Phone number is required"];
                    }
                }
                #endregion
                #region CancelReactionControl
                else if (selectedCommandControl is CancelReactionControl)
                {
                    // An empty scenario choice is the only failure for the cancel editor.
                    if ((selectedCommandControl as CancelReactionControl).IsReactoionEmpty())
                    {
                        return Translation.dictionary.Instance["Scenario is not selected"];
                    }
                }
                #endregion
                #region ExecuteReactionControl
                else if (selectedCommandControl is ExecuteReactionCommandControl)
                {
                    // The execute editor uses the same scenario message as the cancel editor.
                    if ((selectedCommandControl as ExecuteReactionCommandControl).IsReactionEmpty())
                    {
                        return Translation.dictionary.Instance["Scenario is not selected"];
                    }
                }
                #endregion
                #region ChangeElementLayerCommandControl
                else if (selectedCommandControl is ChangeElementLayerCommandControl)
                {
                    // The checks go through the view model; a control whose ViewModel is null
                    // passes. The panel and element tested here are exactly the selections the
                    // view model's NewCommandReaction getter reads.
                    ChangeElementLayerCommandControlViewModel vm = ((ChangeElementLayerCommandControl)selectedCommandControl).ViewModel;
                    if (vm != null)
                    {
                        if (vm.IsPanelEmpty())
                        {
                            return Translation.dictionary.Instance["Panel is not selected"];
                        }

                        if (vm.IsElementEmpty())
                        {
                            return Translation.dictionary.Instance["Element is not selected"];
                        }
                    }
                }
                #endregion
                #region ChangeElementOpacityCommandControl
                else if (selectedCommandControl is ChangeElementOpacityCommandControl)
                {
                    // These are the same panel-then-element checks as the layer editor, applied to
                    // the opacity view model.
                    ChangeElementOpacityCommandControlViewModel vm = ((ChangeElementOpacityCommandControl)selectedCommandControl).ViewModel;
                    if (vm != null)
                    {
                        if (vm.IsPanelEmpty())
                        {
                            return Translation.dictionary.Instance["Panel is not selected"];
                        }

                        if (vm.IsElementEmpty())
                        {
                            return Translation.dictionary.Instance["Element is not selected"];
                        }
                    }
                }
                #endregion

                #region CreateBackupAction
                else if (selectedCommandControl is CreateBackupAction)
                {
                    // The backup editor is rejected only when its view model reports a bad path;
                    // with no view model it passes.
                    var vm = ((CreateBackupAction)selectedCommandControl).ViewModel;
                    if (vm != null)
                    {
                        if (!vm.IsPathOk())
                        {
                            return Translation.dictionary.Instance["Incorrect path"];
                        }
                    }
                }
                #endregion

            }
            // Reached when no branch returned a message; the empty string signals that the control
            // passed.
            return string.Empty;
        }
    }
}
