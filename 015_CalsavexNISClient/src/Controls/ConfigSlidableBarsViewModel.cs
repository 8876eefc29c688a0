/*
 * Holds the editable list of slidable bar templates, loaded once from MessagesSender when
 * constructed and sent back whole by Save. The selection lives in selectedSlidableBars and can be
 * set in two ways: one template through SelectedSlidableBarTemplate, or a multi-selection through
 * SelectSlidableBarsTemplate. Both ways update IsOneSlidableBarSelected and then call
 * OnSlidableBarSelectionChanged, so that the remove and clone commands re-query whether they can
 * run. Removal asks for confirmation, deletes every selected template and sets IsModified.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Calsavex.NIS.Client.Controls
{
    public class ConfigSlidableBarsViewModel : ViewModelWithValidation<SlidableBarTemplate>
    {
        #region Properties
        public ICommand AddSlidableBarsCommand { get { return addSlidableBarsCommand; } }
        #endregion

        #region Private fields
        /// <summary>
        /// Backing field for IsOneSlidableBarSelected.
        /// </summary>
        private bool isSlidableBarSelected = false;

        /// <summary>
        /// Current selection. The single-item setter clears and refills this list in place, while
        /// SelectSlidableBarsTemplate replaces it with a new list.
        /// </summary>
        private List<SlidableBarTemplate> selectedSlidableBars;
        private RelayCommand<Selector> addSlidableBarsCommand;
        #endregion

        /// <summary>
        /// Set to true only by RemoveSlidableBar after a confirmed removal; nothing in this class
        /// resets it.
        /// </summary>
        public bool IsModified { get; set; }

        public ICommand RemoveSlidableBarsCommand { get { return removeSlidableBarsCommand; } }
        private RelayCommand removeSlidableBarsCommand;

        public ICommand CloneSlidableBarsCommand { get { return cloneSlidableBarsCommand; } }
        private RelayCommand<Selector> cloneSlidableBarsCommand;

        public ICommand SaveCommand { get { return saveCommand; } }
        private RelayCommand saveCommand;

        /// <summary>
        /// Returns the first selected template only when exactly one is flagged as selected,
        /// otherwise null. Setting null empties the selection and clears the flag.
        /// </summary>
        public SlidableBarTemplate SelectedSlidableBarTemplate
        {
            get
            {
                SlidableBarTemplate selectedSlidableBar = null;
                if (IsOneSlidableBarSelected == true)
                {
                    selectedSlidableBar = selectedSlidableBars[0];
                }
                return selectedSlidableBar;
            }
            set
            {
                selectedSlidableBars.Clear();
                if (value != null)
                {
                    selectedSlidableBars.Add(value);
                    IsOneSlidableBarSelected = true;
                }
                else
                {
                    IsOneSlidableBarSelected = false;
                }

                OnPropertyChanged("SelectedSlidableBarTemplate");

                // Must run after the selection changes so bound buttons refresh their enabled
                // state.
                OnSlidableBarSelectionChanged();
            }
        }

        #region Constructor
        /// <summary>
        /// Items is assigned before the commands are built, so the list is available before any
        /// command can execute.
        /// </summary>
        public ConfigSlidableBarsViewModel()
        {
            Items = MessagesSender.Instance.GetSlidableBarTemplates();

            selectedSlidableBars = new List<SlidableBarTemplate>();
            addSlidableBarsCommand = new RelayCommand<Selector>(AddSlidableBar);
            removeSlidableBarsCommand = new RelayCommand(RemoveSlidableBar, CanRemoveSlidableBar);
            cloneSlidableBarsCommand = new RelayCommand<Selector>(CloneSlidableBar, CanCloneSlidableBar);
            saveCommand = new RelayCommand(Save, CanSave);
        }
        #endregion

        #region Commands methods
        public void AddSlidableBar(object param)
        {
            var newSlidableBar = new SlidableBarTemplate(Translation.dictionary.Instance["SlidableBarTemplate"]);
            // Appends the new template's Id to the name set by the constructor. For example, a
            // name "Bar" with Id 7 gives "Bar7".
            newSlidableBar.Name = newSlidableBar.Name + (newSlidableBar.Id).ToString();
            AddItem(newSlidableBar);
        }

        public void RemoveSlidableBar(object param)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(Translation.dictionary.Instance["Are you sure you want to delete element"] + ": ");
            // Builds the confirmation text: the prompt, a newline before the first name, then the
            // names joined by ", ". For example, two selected bars A and B give "prompt: \nA, B".
            for (int i = 0; i < selectedSlidableBars.Count; i++)
            {
                if (i == 0)
                {
                    sb.Append("\n");
                }
                sb.Append(selectedSlidableBars[i].Name);
                if (i < selectedSlidableBars.Count - 1)
                {
                    sb.Append(", ");
                }
            }

            if (MessageWindow.Show(sb.ToString(), string.Empty, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // Loops over a copy so that the loop does not depend on any change made to
                // selectedSlidableBars while items are removed.
                var selectedList = new List<SlidableBarTemplate>(selectedSlidableBars);

                foreach (var selectedSlidableBar in selectedList)
                {
                    RemoveItem(selectedSlidableBar);
                    IsModified = true;
                }
                selectedList.Clear();
                selectedList = null;
            }

        }
        public bool CanRemoveSlidableBar(object param)
        {
            return true;
        }

        public void CloneSlidableBar(object param)
        {
        }

        public bool CanCloneSlidableBar(object param)
        {
            return true;
        }

        /// <summary>
        /// Sends the whole Items collection, not only the changed templates.
        /// </summary>
        public void Save(object param)
        {
            MessagesSender.Instance.SaveSlidableBarTemplates(Items);
        }

        public bool CanSave(object param)
        {
            return true;
        }

        #endregion

        #region IsOneSlidableBarSelected property
        public bool IsOneSlidableBarSelected
        {
            get
            {
                return isSlidableBarSelected;
            }
            set
            {
                SetProperty(ref isSlidableBarSelected, value, nameof(IsOneSlidableBarSelected));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Accepts the selector's untyped selected-items list. Every element is cast to
        /// SlidableBarTemplate, so an element of another type throws. One element sets the
        /// single-selection flag; zero or several clear it.
        /// </summary>
        public void SelectSlidableBarsTemplate(IList slidableBars)
        {
            selectedSlidableBars = slidableBars.Cast<SlidableBarTemplate>().ToList();
            if (selectedSlidableBars.Count == 1)
            {
                IsOneSlidableBarSelected = true;
            }
            else
            {
                IsOneSlidableBarSelected = false;
            }

            OnSlidableBarSelectionChanged();
        }

        /// <summary>
        /// Makes the remove and clone commands re-evaluate CanExecute.
        /// </summary>
        private void OnSlidableBarSelectionChanged()
        {
            removeSlidableBarsCommand.RaiseCanExecuteChanged();
            cloneSlidableBarsCommand.RaiseCanExecuteChanged();
        }
        #endregion
    }
}
