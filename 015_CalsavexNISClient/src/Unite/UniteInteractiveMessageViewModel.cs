using CalreVan.OAXMLMessages;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace Calsavex.NIS.Client.Unite
{
    /// <summary>
    /// Модель представления входящего интерактивного сообщения
    /// </summary>
    internal class UniteInteractiveMessageViewModel : UniteMessageViewModelBase
    {
        #region Поля

        private Tuple<IMMethod, string> selectedMethod;

        private Tuple<IMStickyMode, string> selectedStickyMode;

        private Tuple<IMRequestStatus, string> selectedRequestStatus;

        private int session;

        private int attention;
        #endregion

        #region Свойства для привязок
        /// <summary>
        /// Режим с которым сообщение было доставлено
        /// </summary>
        public int Session
        {
            get { return session; }
            set { SetProperty(ref session, value); }
        }

        /// <summary>
        /// Кол-во заметок, подлежащих исполнению
        /// </summary>
        public int Attention
        {
            get { return attention; }
            set { SetProperty(ref attention, value); }
        }

        /// <summary>
        /// Все возможные варианты методов message method
        /// </summary>
        public List<Tuple<IMMethod, string>> Methods { get; set; }

        /// <summary>
        /// Все возможные варианты статутов request message
        /// </summary>
        public List<Tuple<IMRequestStatus, string>> RequestStatusList { get; set; }

        /// <summary>
        /// Все возможные варианты режимов удержания 
        /// </summary>
        public List<Tuple<IMStickyMode, string>> StickyModeList { get; set; }

        /// <summary>
        /// Выбранный метод 
        /// </summary>
        public Tuple<IMMethod, string> SelectedMethod
        {
            get { return selectedMethod; }
            set { SetProperty(ref selectedMethod, value); }
        }

        /// <summary>
        /// Выбранный режим удержания
        /// </summary>
        public Tuple<IMStickyMode, string> SelectedStickyMode
        {
            get { return selectedStickyMode; }
            set { SetProperty(ref selectedStickyMode, value); }
        }

        /// <summary>
        /// Выбранный статут сообщения
        /// </summary>
        public Tuple<IMRequestStatus, string> SelectedRequestStatus
        {
            get { return selectedRequestStatus; }
            set { SetProperty(ref selectedRequestStatus, value); }
        }
        #endregion

        #region Конструктор

        public UniteInteractiveMessageViewModel()
        {
            // Each list is built from its enum, and the first entry becomes the preselected choice
            // below.
            Methods = CreateEnumList<IMMethod>();
            RequestStatusList = CreateEnumList<IMRequestStatus>();
            StickyModeList = CreateEnumList<IMStickyMode>();

            // First() throws on an empty list, so each selection is taken only when its list has
            // entries and otherwise stays null.
            if (Methods.Any())
                SelectedMethod = Methods.First();

            if (RequestStatusList.Any())
                SelectedRequestStatus = RequestStatusList.First();

            if (StickyModeList.Any())
                SelectedStickyMode = StickyModeList.First();

            // Both counts start at one rather than the default zero.
            Session = 1;
            Attention = 1;
        }
        #endregion
        #region Методы

        /// <summary>
        /// Инициализировать
        /// </summary>
        public override void Initialize(UniteSendBaseMessageOrder o)
        {
            base.Initialize(o);
        }

        /// <summary>
        /// Инициализировать
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Both counts are reset after the base call so every reinitialisation starts them at
            // one, the same values the constructor sets.
            Session = 1;
            Attention = 1;
        }

        /// <summary>
        /// Заполнить заказ на основе заполненных данных в VM
        /// </summary>
        public override void FillOrder()
        {
            // Any exception from the base fill is logged and not rethrown, so the caller carries
            // on with whatever order state the base left behind.
            try
            {
                base.FillOrder();
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions($"{nameof(UniteMessageViewModelBase)} GetOrders ", ex);
            }
        }
        #endregion
    }
}
