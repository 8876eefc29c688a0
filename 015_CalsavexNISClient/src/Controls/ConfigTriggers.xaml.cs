using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using DorsaTor.Essential;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// Interaction logic for ConfigTriggers.xaml
    /// </summary>
    public partial class ConfigTriggers : CfgControlWithTriggersValidations
    {
        /// <summary>
        /// Основной конструктор класса.
        /// </summary>
        public ConfigTriggers()
        {
            InitializeComponent();

            ViewModel = new ConfigTriggersViewModel();
            // The Name text box binds against this view model.
            DataContext = ViewModel;
        }
        public ConfigTriggers(DorsaTor.Essential.Trigger trigger)
        {
            InitializeComponent();

            ViewModel = new ConfigTriggersViewModel(trigger);
            DataContext = ViewModel;
        }

        #region Override Methods
        /// <summary>
        /// Название окна в шапке окна.
        /// </summary>
        public override string WindowName
        {
            get { return Translation.dictionary.Instance["Triggers"]; }
        }

        /// <summary>
        /// Размер диалогового окна.
        /// </summary>
        public override Size WindowSize
        {
            get { return new Size(670, 430); }
        }

        /// <summary>
        /// Добавить кнопки к родительскому окну.
        /// </summary>
        public override EnumButtons WindowButtons
        {
            get { return EnumButtons.Cancel | EnumButtons.Ok | EnumButtons.Save | EnumButtons.Refresh; }
        }

        /// <summary>
        /// Перегруженный метод сохранения, вызывающий выполнение команд
        /// сохранения данных текущей вкладки.
        /// </summary>
        internal override void OnSave()
        {
            ViewModel.SaveCommand.Execute(null);
        }

        /// <summary>
        /// Обработчик клика по кнопке "Обновить".
        /// Вызывает обновление текущей вкладки.
        /// </summary>
        internal override void OnRefresh()
        {
            // The stored SetElement is handed to the view model first and cleared afterwards, so
            // only the first refresh after it is set receives it; later refreshes pass null.
            ViewModel.Refresh(SetElement, triggersDataGrid);
            if (SetElement != null) SetElement = null;
        }
        #endregion

        #region ButtonsCommands handlers
        /// <summary>
        /// Обработчик для проверки наличия команды удаления триггеров.
        /// </summary>
        private void TriggersCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModel.RemoveTriggersCommand.CanExecute(null);
            // Marking the query handled stops it bubbling to outer bindings, so the Delete state
            // depends only on RemoveTriggersCommand.
            e.Handled = true;
        }

        /// <summary>
        /// Обработчик для выполнения удаления триггеров по команде.
        /// </summary>
        private void TriggersCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // ApplicationCommands.Delete, including the Delete key in the grid, ends here and
            // removes every trigger passed to SelectTriggers.
            ViewModel.RemoveTriggersCommand.Execute(null);
        }
        #endregion

        /// <summary>
        /// Обработчик для сохранения ссылок на выделенные триггеры.
        /// </summary>
        private void triggersDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The grid allows extended selection, so the whole current selection is passed rather
            // than only the items added or removed by this change.
            ViewModel.SelectTriggers(((DataGrid)sender).SelectedItems);
        }

        #region WorkingWithTimePicker
        /// <summary>
        /// Обработчик для работы с контролом задания времени.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the pop-up, so a second click on the button closes it.
            if (!ViewModel.IsPopUpVisible)
            {
                ViewModel.IsPopUpVisible = true;
            }

            else
            {
                ViewModel.IsPopUpVisible = false;
            }
        }

        /// <summary>
        /// Обработчик для закрытия контрола задания времени.
        /// </summary>
        private void CfgControlWithTriggersValidations_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ViewModel.IsPopUpVisible)
            {
                ViewModel.IsPopUpVisible = false;
            }
        }
        #endregion
    }
}
