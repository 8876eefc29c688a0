/*
 * Backs a send-message form where the user picks a message kind and edits an order through the
 * child view model for that kind. Load stores the order and picks a kind. The SelectedMessage
 * setter then passes the kind and order to the matching child, forwards its validation errors and
 * validates it. Save asks that child to write its fields back into the order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Unite
{
    internal class UniteSendMessageViewModel : ViewModelBase
    {
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// SelectedMessageModel indexes this array by the integer value of UniteMessages, so each
        /// entry's position must match the value of the kind it serves.
        /// </summary>
        private UniteMessageViewModelBase[] _messagesViewModels;

        public UniteSendMessageViewModel()
        {
            Messages = CreateMessages();
            _messagesViewModels = new UniteMessageViewModelBase[]
            {
                new UniteMessageViewModelBase(),
                new UniteWithRequestMessageViewModel(),
                new UniteInteractiveMessageViewModel()
            };
        }
        /// <summary>
        /// The order of this list matters, because Load picks its first entry for an order with no
        /// subject.
        /// </summary>
        private static List<Tuple<UniteMessages, string>> CreateMessages()
        {
            return new List<Tuple<UniteMessages, string>>()
                       {
                           new Tuple<UniteMessages, string>(UniteMessages.Normal, Translation.dictionary.Instance["NormalMessage"]),
                           new Tuple<UniteMessages, string>(UniteMessages.Interactive, Translation.dictionary.Instance["InteractiveMessage"]),
                           new Tuple<UniteMessages, string>(UniteMessages.ConfirmationReceiptNeed, Translation.dictionary.Instance["MessageWithConfirmation"]),
                       };
        }

        /// <summary>
        /// False when nothing is selected.
        /// </summary>
        public bool HasError => SelectedMessageModel != null && SelectedMessageModel.HasErrors;
        public List<Tuple<UniteMessages, string>> Messages { get; private set; }

        private Tuple<UniteMessages, string> _selectedMessage;

        public Tuple<UniteMessages, string> SelectedMessage
        {
            get => _selectedMessage;
            set
            {
                if (SetProperty(ref _selectedMessage, value))
                {
                    // A null selection resolves to no child, but the view is still notified so it
                    // drops the old editor.
                    if (SelectedMessageModel == null)
                    {
                        OnPropertyChanged("SelectedMessageModel");
                        return;
                    }
                    SelectedMessageModel.SelectedMessage = _selectedMessage;
                    SelectedMessageModel.Order = SelectedOrder;
                    // Removing the handler before adding it keeps a single subscription when the
                    // same child is selected again.
                    SelectedMessageModel.ErrorsChanged -= SelectedMessageModel_ErrorsChanged;
                    SelectedMessageModel.ErrorsChanged += SelectedMessageModel_ErrorsChanged;
                    OnPropertyChanged("SelectedMessageModel");
                    // Validation runs after the notification, so the errors it raises belong to
                    // the child the view now shows.
                    SelectedMessageModel.ValidateFields();
                }
            }
        }

        private void SelectedMessageModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            // Re-raised with this view model as sender, keeping the property name.
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(e.PropertyName));
        }

        private UniteSendBaseMessageOrder _selectedOrder;

        public UniteSendBaseMessageOrder SelectedOrder
        {
            get { return _selectedOrder; }
            set
            {
                if (SetProperty(ref _selectedOrder, value))
                {
                    if (SelectedMessageModel != null)
                    {
                        SelectedMessageModel.Order = _selectedOrder;
                    }
                }
            }
        }
        /// <summary>
        /// The order is set first so the SelectedMessage setter can hand it to the child. An empty
        /// Subject gets the first kind, and any other Subject gets the kind from MessageType and
        /// fills the child from the order.
        /// </summary>
        public void Load(UniteSendBaseMessageOrder o, bool Edit = false)
        {
            SelectedOrder = o;
            if (string.IsNullOrEmpty(o.Subject))
            {
                if (Messages.Any())
                {
                    SelectedMessage = Messages.First();
                }
            }
            else
            {
                if (Messages.Any())
                {
                    SelectedMessage = Messages.Where(x => x.Item1 == o.MessageType).FirstOrDefault();
                }
                SelectedMessageModel.Initialize(SelectedOrder);
            }
        }

        public void Unload()
        {
        }

        /// <summary>
        /// For example, a selection whose Item1 has integer value 2 resolves to the third array
        /// entry.
        /// </summary>
        public UniteMessageViewModelBase SelectedMessageModel => SelectedMessage == null ? null : _messagesViewModels[(int)SelectedMessage.Item1];
        /// <summary>
        /// Needs a selected message, because it calls the selected child directly.
        /// </summary>
        public void Save()
        {
            SelectedMessageModel.FillOrder();
        }
    }
}
