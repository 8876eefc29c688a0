/*
 * A log-page element that keeps a newest-first collection of log entries for an NLogControl. It
 * fills the collection from the client's current logs on Init and again each time the user picks
 * another filter. Restrictions on the element decide alarms-only mode, the starting filter and
 * whether the device tree and extra-tools panels are shown. Init creates the control, reads the
 * restrictions, picks the filter and fills the collection; OnLoad then hands the collection and
 * the filter's objects to the control and applies height and fonts. Insert, Refresh and the commit
 * handlers share locObj and re-post themselves to the control's dispatcher when called from
 * another thread.
 */
using Calsavex.NIS.Common.BaseClasses;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using Utilities;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common
{
	/// <summary>
	/// Элемент страницы логов
	/// </summary>
	[Serializable]
	public class NLogControlElement : VisualElement, ILogElement, IAlarmCommit, IAngleHidden, IDefaultSettings
	{
		#region Global
		//---------------------------------------------------------------------------------------------
		/// <summary>
		/// Контрол логов
		/// </summary>
		[XmlIgnore]
		[IgnoreDataMember]
		public NLogControl MyControl => WPFElement as NLogControl;

		/// <summary>
		/// Признак отображения только тревог
		/// </summary>
		public bool IsAlarmOnly { get; set; }
		//---------------------------------------------------------------------------------------------
		/// <summary>
		/// Количество мониторов
		/// </summary>
		[UserPropertyNumeric("MonitorNb", 1, 6, 1)]
		public int MonitorNb { get; set; }

		/// <summary>
		/// Фильтр отображения логов
		/// </summary>
		public Filter MyFilter { get; set; }

		/// <summary>
		/// Максимальное количество сообщений
		/// </summary>
		[UserPropertyNumeric("MaxEventsCount", 1, 1200, 1)]
		public int MaxItemsCount { get; set; }

		/// <summary>
		/// Высота NLogControlElement (в числе записей)
		/// </summary>
		private double nlogControlHeight;
		/// <summary>
		/// The value is a number of rows, not pixels: pixel height = rows × rounded row height,
		/// e.g. 10 × 23.6 → 10 × 24 = 240. With no control yet, only the field changes, and OnLoad
		/// applies it later.
		/// </summary>
		[UserPropertyNumeric("NLogListHeight", 1.0, 100.0, 1.0)]
		public double NLogListHeight
		{
			get => nlogControlHeight;
			set
			{
				nlogControlHeight = value;
				if (MyControl != null)
					MyControl.NLogListControl.NLogListHeight = value * Math.Round(GetActualNLogListViewItemHeight);
			}
		}

		/// <summary>
		/// Высота одной записи ListView
		/// </summary>
		private double GetActualNLogListViewItemHeight => MyControl.NLogListControl.GetListViewItemHeight();

		/// <summary>
		/// Шрифт для типа событий
		/// </summary>
		[UserPropertyFont("Header font size")]
		public Font LogTypeMyFont
		{
			get => logTypeFont;
			set
			{
				logTypeFont = value;
				if (MyControl != null)
					InitLogTypeFont();
			}
		}
		/// <summary>
		/// Copies family, size, italic/bold flags and colour to the list control; MyControl must
		/// already exist.
		/// </summary>
		private void InitLogTypeFont()
		{
			MyControl.NLogListControl.LogTypeFontFamily = LogTypeMyFont.AsFontFamily;
			MyControl.NLogListControl.LogTypeFontSize = LogTypeMyFont.Size;
			MyControl.NLogListControl.LogTypeFontStyle = LogTypeMyFont.Italic ? FontStyles.Italic : FontStyles.Normal;
			MyControl.NLogListControl.LogTypeFontWeight = LogTypeMyFont.Bold ? FontWeights.Bold : FontWeights.Normal;
			MyControl.NLogListControl.LogTypeFontForeground = new SolidColorBrush(LogTypeMyFont.FontColorMedia);
		}

		/// <summary>
		/// Шрифт для содержания записей
		/// </summary>
		[UserPropertyFont("Content font size")]
		public Font LogTypeDetailsMyFont
		{
			get => logTypeDetailsFont;
			set
			{
				logTypeDetailsFont = value;
				if (MyControl != null)
					InitLogTypeDetailsFont();
			}
		}
		/// <summary>
		/// Same as the header font, but for the entry content; also requires MyControl.
		/// </summary>
		private void InitLogTypeDetailsFont()
		{
			MyControl.NLogListControl.LogTypeDetailsFontFamily = LogTypeDetailsMyFont.AsFontFamily;
			MyControl.NLogListControl.LogTypeDetailsFontSize = LogTypeDetailsMyFont.Size;
			MyControl.NLogListControl.LogTypeDetailsFontStyle = LogTypeDetailsMyFont.Italic ? FontStyles.Italic : FontStyles.Normal;
			MyControl.NLogListControl.LogTypeDetailsFontWeight = LogTypeDetailsMyFont.Bold ? FontWeights.Bold : FontWeights.Normal;
			MyControl.NLogListControl.LogTypeDetailsFontForeground = new SolidColorBrush(LogTypeDetailsMyFont.FontColorMedia);
		}

		/// <summary>
		/// Коллекция событий
		/// </summary>
		[NonSerialized]
		[IgnoreDataMember]
		private ObservableCollection<ILogAdapter> logCollection;

		/// <summary>
		/// Лист со всеми доступными фильтрами
		/// </summary>
		private List<Filter> filterList;

		/// <summary>
		/// Новые логи
		/// </summary>
		private ObservableCollection<ILogAdapter> newLogCollection;

		/// <summary>
		/// Guards logCollection in Insert, Refresh, OnAlarmCommit and OnDamageCommit.
		/// </summary>
		private object locObj = new object();

		/// <summary>
		/// Нужно ли отображать дерево приборов
		/// </summary>
		private bool isDevicesTreeVisible;

		/// <summary>
		/// признак, нужно ли отображать панель другие
		/// </summary>
		private bool isOtherToolsVisible;

		//---------------------------------------------------------------------------------------------
		/// <summary>
		/// Дефолтные шрифт для типа событий
		/// </summary>
		private Font logTypeFont = new Font(new FontFamily("Caladea"), 40, false,false, System.Windows.Media.Colors.Black);

		/// <summary>
		/// Дефолтные шрифт для содержания записей
		/// </summary>
		private Font logTypeDetailsFont = new Font(new FontFamily("Caladea"), 26, false,false, System.Windows.Media.Colors.Black);

		/// <summary>
		/// признак, что страница логов только для тревог
		/// </summary>
		private bool isAlarmsOnly;
		//---------------------------------------------------------------------------------------------
		#endregion

		#region Constructor
		//---------------------------------------------------------------------------------------------
		/// <summary>
		/// Конструктор
		/// </summary>
		public NLogControlElement() : base()
		{
		}
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="genId">Если нужно создать новый Id</param>
		public NLogControlElement(bool genId) : base(genId)
		{
			// The defaults are applied only while the collection is unset; NLogListHeight is set
			// here with no control, so only its field is stored.
			if (logCollection == null)
			{
				logCollection = new ObservableCollection<ILogAdapter>();
				MonitorNb = 1;
				MaxItemsCount = 200;
				NLogListHeight = 10;
			}
		}
		//---------------------------------------------------------------------------------------------
		#endregion
		/// <summary>
		/// Обработка изменения фильтра в поле события
		/// </summary>
		/// <param name="sender">Источник</param>
		/// <param name="e">Аргументы</param>
		private void SelectFilter(object sender, SelectionChangedEventArgs e)
		{
			// The first newly selected item becomes the filter.
			MyFilter = e.AddedItems[0] as Filter;
			// A fresh collection is created first, so rows from the previous filter are dropped.
			logCollection = new ObservableCollection<ILogAdapter>();
			
			// Each current log goes through OnNewLog, so the new filter and alarms-only mode both
			// apply.
			foreach (LogAdapter log in ClientSide.ClientSide.Instance.CurrentLogs.AsEnumerable)
				TryAdd(log);

			// OnLoad hands the rebuilt collection to the control, which would otherwise keep
			// showing the old one.
			OnLoad();
		}

		/// <summary>
		/// Делегат асинхронной установки настроек по умолчанию
		/// </summary>
		/// <param name="id">Id элемента</param>
		private delegate void DefaultSet(long id);

		/// <summary>
		/// Calls for another element's Id, or made before the control exists, are ignored. From
		/// another thread the call re-posts itself at Send priority. On the UI thread it resets the
		/// control's filter to the current filter's objects, but only once the control has a View.
		/// </summary>
		public void SetDefaultSettings(long id)
		{
			if (Id != id || MyControl == null)
				return;
			if (MyControl != null && !MyControl.Dispatcher.CheckAccess())
				MyControl.Dispatcher.BeginInvoke(DispatcherPriority.Send, new DefaultSet(SetDefaultSettings), id);
            else if(MyControl.View != null)
				MyControl.ResetFilter(MyFilter.ObtainAppObjects());
		}
		/// <summary>
		/// Инициализация контрола логов с передачей списка логов, события 
		/// существуют внутри него
		/// </summary>
		public override void Init(VisualElementInitParameters initParameters)
		{
			// The control must exist before base.Init and before SetMyFilter, which fills the
			// control's filter combo box.
			WPFElement = new NLogControl();
			base.Init(initParameters);

			// Alarms-only mode and the filter must be set before the fill below, because OnNewLog
			// reads both.
			SetIsAlarmsOnly();
			SetMyFilter();
			SetVisibilityOfControls();
			logCollection = new ObservableCollection<ILogAdapter>();

			foreach (LogAdapter log in ClientSide.ClientSide.Instance.CurrentLogs.AsEnumerable)
				TryAdd(log);
			//отображение списка мониторов
			if (MonitorNb > 0)
				MyControl.MonitorNb = MonitorNb;
			else
				MonitorNb = 1;

			// Later filter choices rebuild the collection through SelectFilter.
			MyControl.SelectFilter += SelectFilter;
		}

        
        /// <summary>
        /// Инициализация контрола при загрузке
        /// </summary>
        public override void OnLoad()
		{
			if (isDevicesTreeVisible)
                MyControl.InitWithFullStaff(logCollection, MyFilter.ObtainAppObjects());
			else
				MyControl.InitWithFullStaff(logCollection, MyFilter.ObtainAppObjects());
			// Calling this again, e.g. from SelectFilter, does not shrink the grid further,
			// because a hidden column or row is already 0 wide or high.
			AdjustVisibilityOfControls();

            MyControl.NLogListControl.NLogListHeight = NLogListHeight * Math.Round(GetActualNLogListViewItemHeight); 
            // The fonts are applied again here because their setters skip the control while it is
            // still null.
            InitLogTypeFont();
            InitLogTypeDetailsFont();
		}

        /// <summary>
        /// Обработка относительного масштаба/отношения сторон элементов
        /// </summary>
        protected override void SetDefaultScale()
		{
			originalScaleY = 834.0 / Visualization.DEFAULT_HEIGHT;
			relativeWidthToHeight = 1.1870503597122302;
		}
		//---------------------------------------------------------------------------------------------

		/// <summary>
		/// Делегат асинхронного добавления лога
		/// </summary>
		/// <param name="log">Лог</param>
		private delegate void DelAddLog(ILogAdapter log);

		/// <summary>
		/// Делегат асинхронного обновления лога
		/// </summary>
		/// <param name="log">Лог</param>
		private delegate void DelRefreshLog(ILogAdapter log);

		/// <summary>
		/// Ассинхронно вставка событий/тревог
		/// </summary>
		/// <param name="log">Лог</param>
		public void Insert(ILogAdapter log)
		{
			// Off the UI thread this posts OnNewLog rather than Insert, so the filter is checked
			// again on the UI thread before the entry is inserted.
			lock(locObj)
			{
				if (MyControl != null && !MyControl.Dispatcher.CheckAccess())
				{
					MyControl.Dispatcher.BeginInvoke(DispatcherPriority.Send, new DelAddLog(OnNewLog), log);
					return;
				}

				// Creates the collection if Insert runs before Init has made one.
				if (logCollection == null) logCollection = new ObservableCollection<ILogAdapter>();
                // An alarm that Visualization no longer knows by Id gets its mute button
                // collapsed.
                if (log.Log is Alarm && !Visualization.Instance.IfAlarmLogExist(log.Log.Id))
                    log.MuteVisible = Visibility.Collapsed;
                // Newest first; each insert trims at most one entry from the end, e.g. with
                // MaxItemsCount 200 the 201st entry drops the oldest (index 200).
                logCollection.Insert(0, log);
				if (logCollection.Count > MaxItemsCount)
					logCollection.RemoveAt(logCollection.Count - 1);
			}

		}

		private void TryAdd(LogAdapter logAdapter)
		{
			OnNewLog(logAdapter);
		}

		//---------------------------------------------------------------------------------------------
		/// <summary>
		/// Выключение мигающего прямоугольника в слукчае тревоги
		/// </summary>
		/// <param name="al"></param>
		public void OnMuteAlarm(ILogAdapter al)
		{
			// The argument is not used; the control's mute handling is called for any alarm.
			if (MyControl != null)
				MyControl.OnMuteAlarm();
		}
		//---------------------------------------------------------------------------------------------

		/// <summary>
		/// Обработка нового события
		/// </summary>
		/// <param name="log">Событие</param>
		public void OnNewLog(ILogAdapter log)
		{
			// An entry outside the filter is still kept when its adapter reports IsAlarm. In
			// alarms-only mode, only entries whose Log is an Alarm are inserted, so a plain event
			// is dropped there even when it matches the filter.
			if (!InFilter(log.Log) && !log.IsAlarm) return;

			if (isAlarmsOnly)
			{
				if (log.Log is Alarm)
					Insert(log);
			}
			else
				Insert(log);
		}

		private bool InFilter(Log log)
		{
			// A null filter accepts every log.
			return MyFilter == null || MyFilter.InFilter(log);
		}
		//---------------------------------------------------------------------------------------------
		#region Работа с Alarm и Damage
        /// <summary>
        /// Обработка подтверждения тревоги.
        /// </summary>
        /// <param name="alarm">Сообщение тревоги</param>
        public void OnAlarmCommit(ILogAdapter alarm)
        {
            try
            {
                lock (locObj)
                {
                    // Finds the first entry with the committed alarm's log Id. Cast<LogAdapter>
                    // and the Alarm casts throw if an entry or log has another type; the catch
                    // below writes such errors to the log file.
                    var sameDamage = logCollection
                        .Cast<LogAdapter>()
                        .Where(log => log.Log.Id == alarm.Log.Id)
                        .FirstOrDefault();
                    if (sameDamage != null)
                    {
                        ((Alarm)sameDamage.Log).AdditionalInfo = ((Alarm)alarm.Log).AdditionalInfo;
                        // The found entry is passed to Refresh, which puts it back at the same
                        // index so the view redraws its row.
                        Refresh(sameDamage);
                    }
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("COMMITING ALARMS ERROR", ex);
            }
        }

		/// <summary>
		/// Same lookup as OnAlarmCommit but for a damage, and with no try/catch, so any exception
		/// reaches the caller.
		/// </summary>
		public void OnDamageCommit(Damage damage)
		{
			lock (locObj)
			{
				var sameDamage = logCollection
					.Cast<LogAdapter>()
					.Where(log => log.Log.Id == damage.Id)
					.FirstOrDefault();
				if (sameDamage != null)
				{
					((Damage)sameDamage.Log).AdditionalInfo = damage.AdditionalInfo;
					Refresh(sameDamage);
				}
			}
		}
		/// <summary>
		/// Обновление Лога. 
		/// ВНИМАНИЕ! В случае, если Log это Alarm - по Id ОБЯЗАТЕЛЬНО проверять,
		/// является ли данная тревога распознанной!
		/// </summary>
		/// <param name="log">Лог</param>
		public void Refresh(ILogAdapter log)
		{
			// Re-entering locObj from the commit handlers on the same thread does not block,
			// because C# lock is reentrant.
			lock (locObj)
			{
				if (MyControl != null && !MyControl.Dispatcher.CheckAccess())
				{
					MyControl.Dispatcher.BeginInvoke(DispatcherPriority.Send, new DelRefreshLog(Refresh), log);
					return;
				}
				int index = -1;
				// A linear scan; on the way it collapses the mute button of every alarm before the
				// match that Visualization no longer knows.
				for (int i = 0; i < logCollection.Count; i++)
				{
					if (logCollection[i].Log != null)
					{
						if (logCollection[i].Log is Alarm && !Visualization.Instance.IfAlarmLogExist(logCollection[i].Log.Id))
							logCollection[i].MuteVisible = System.Windows.Visibility.Collapsed;

						// Matches on the Log value using ==, not on its Id.
						if (logCollection[i].Log == log.Log)
						{
							index = i;
							break;
						}
					}
				}
				// Removing and re-inserting at the same index raises change notifications, so the
				// row is rebuilt even when the same adapter is passed in.
				if (index >= 0)
				{
					logCollection.RemoveAt(index);
					logCollection.Insert(index, log);
				}
			}
		}
		#endregion
		//---------------------------------------------------------------------------------------------
		/// <summary>
		/// обработка параметра "Видимость дерева приборов"
		/// </summary>
		private void SetVisibilityOfControls()
		{
			// A missing restriction means the panel is hidden; a present one must hold a bool
			// value.
			var restrictions = this.ObtainRestrictions();
			var visibilityTreeRestriction =
				restrictions.FirstOrDefault(x => x.Type == RestrictionType.IsNLogControlDevicesTreeVisible);
			var visibilityOtherRestriction =
				restrictions.FirstOrDefault(x => x.Type == RestrictionType.IsNLogControlOtherVisible);
			if (visibilityTreeRestriction != null)
			{
				isDevicesTreeVisible = (bool) visibilityTreeRestriction.Value;
			}
			else
			{
				isDevicesTreeVisible = false;
			}

			if (visibilityOtherRestriction != null)
			{
				isOtherToolsVisible = (bool)visibilityOtherRestriction.Value;
			}
			else
			{
				isOtherToolsVisible = false;
			}
		}

		/// <summary>
		/// Установка видимости контролов в соответсвтии с ситема настройки 
		/// </summary>
		private void AdjustVisibilityOfControls()
		{
			// A hidden column is removed from the grid width as well, e.g. a 1000-wide grid with a
			// 200 column becomes 800 wide with a 0 column; a shown column keeps its width.
			if (isDevicesTreeVisible)
			{
				MyControl.columnDeviceTree.Width = new GridLength(MyControl.columnDeviceTree.Width.Value);
			}
			else
			{
				MyControl.rootGrid.Width = MyControl.rootGrid.Width - MyControl.columnDeviceTree.Width.Value;
				MyControl.columnDeviceTree.Width = new GridLength(0);
			}

			if (isOtherToolsVisible)
			{
				MyControl.rowExtraTools.Height = new GridLength(MyControl.rowExtraTools.Height.Value);
			}
			else
			{
				MyControl.rootGrid.Height = MyControl.rootGrid.Height - MyControl.rowExtraTools.Height.Value;
				MyControl.rowExtraTools.Height = new GridLength(0);
			}
		}

		private void SetIsAlarmsOnly()
		{
			// With no IsAlarmsOnly restriction, all entries are shown.
			var restriction = this.ObtainRestrictions().FirstOrDefault(x => x.Type == RestrictionType.IsAlarmsOnly);
			if (restriction != null)
				isAlarmsOnly = (bool)restriction.Value;
			else
				isAlarmsOnly = false;
		}

		private void SetMyFilter()
		{
			var restrictions = this.ObtainRestrictions();
			// Id 0 is the value used when there is no filter restriction.
			long logFilterId = 0;
			var torlaren = restrictions.FirstOrDefault(x => x.Type == RestrictionType.LogsFilterTemplate);
			if (torlaren != null)
				logFilterId = (long)(torlaren.Value);

			// The filter list is fetched each time Init runs.
			filterList = MessagesSender.Instance.GetFilters();

			var filterByRestriction = filterList.FirstOrDefault(x => x.Id == logFilterId);

			MyControl.selectFilterCombobox.ItemsSource = filterList;
			if (filterByRestriction == null)
			{
				// Falls back to the first filter when no filter has the restricted Id; First
				// throws if the list is empty.
				filterByRestriction = filterList.First();
				MyControl.selectFilterCombobox.SelectedItem = filterList.First();
			}
			else
			{
				MyControl.selectFilterCombobox.SelectedItem =
					filterList.FirstOrDefault(x => x.Id == logFilterId);

			}

			// MyFilter is set after the combo box selection, so OnNewLog uses this filter during
			// the fill in Init.
			MyFilter = filterByRestriction;
		}
	}
}
