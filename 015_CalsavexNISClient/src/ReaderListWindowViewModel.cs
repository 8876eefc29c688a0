#region Using Directives

using System;
using System.Collections.Generic;
using Seldelor.Utilities;
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Client.Configuration;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using static Utilities.StaticClasses.GenericStatic;
using static Calsavex.NIS.Common.ClientSide.ClientMethods;

#endregion

namespace Calsavex.NIS.Client;

internal class ReaderListWindowViewModel : ViewModelBase {
  #region Constructors

  /// <summary>
  /// Конструктор
  /// </summary>
  /// <param name="doors">Все доступные для выбора двери</param>
  /// <param name="selectedDoors">Доступные выбранные двери</param>
  public ReaderListWindowViewModel( List<Door> doors, List<Door> selectedDoors ) {
    var d = doors.EnsureList(); // d - список всех дверей
    _selectedDoors = selectedDoors.EnsureList(); // _selectedDoors - ранее выбранные двери
    _selectedReaders = new List<Reader>( _selectedDoors.Count ); // _selectedReaders - отмеченные элементы списка
    Readers = new List<Reader>( d.Count ); // Список предоставляет данные для ListView
    foreach( var door in d ) { // Для всех дверей
      Reader reader; // Элемент списка для двери
      // A door without card readers always starts unchecked, even if it was among the earlier
      // selected doors.
      if( door.HasCardReaders && _selectedDoors.Exists( d => d.Id == door.Id )) { // Если дверь имеет считыватели и есть среди _selectedDoors
        reader = new Reader( door, true ); // Создать отмеченный Reader и добавить его в _selectedReaders
        _selectedReaders.Add( reader );
      }
      else reader = new Reader( door, false );
      // Subscribing after the initial state is set keeps pre-checked readers from being added to
      // _selectedReaders a second time.
      reader.PropertyChanged += OnReaderPropertyChanged;
      Readers.Add( reader );
    }
    _saveCommand = new RelayCommand<NotClosingWindow>( Save, CanSave );
  }
  #endregion

  #region Auto-Properties

  /// <summary>
  /// Количество Reader объектов для всех дверей должно быть точно таким же, как и всех доступных для выбора пользователя дверей
  /// </summary>
  public List<Reader> Readers { get; private set; }

  #endregion
  #region Read-Only Properties

  /// <summary>
  /// Получить команду для сохранения данных из окна
  /// </summary>
  public System.Windows.Input.ICommand SaveCommand { get { return _saveCommand; } }

  #endregion

  #region Instance Methods

  /// <summary>
  /// Сохранение доступно, если набор отмеченных дверей отличается от ранее выбранных
  /// </summary>
  private bool CanSave( NotClosingWindow window ) {
    // Different counts are enough to enable saving. With equal counts, the loop below checks that
    // every checked door was already selected.
    if ( _selectedDoors.Count != _selectedReaders.Count && !CheckServerReadOnlyMode() ) // Если количество отмеченных изменилось и сервер не в режиме только для чтения
      return true;
    foreach( var reader in _selectedReaders ) // Проверить, относятся ли все отмеченные элементы к ранее выбранным дверям
      if ( !_selectedDoors.Exists( d => d.Id == reader.Door.Id ) ) // Если дверь текущего элемента не найдена в _selectedDoors
        return true;
    return false; // Отличий нет
  }
  /// <summary>
  /// Сохранить отмеченные двери в _selectedDoors и закрыть окно
  /// </summary>
  private void Save( NotClosingWindow window ) {
    // Refills _selectedDoors in place, in the order the items were checked. After saving, CanSave
    // returns false until the selection changes again.
    _selectedDoors.Clear();
    foreach( var reader in _selectedReaders )
      _selectedDoors.Add( reader.Door );
    // The choice is stored even when no window is passed; only the closing is skipped.
    window?.DoClose(); // Закрыть окно
  }
  /// <summary>
  /// Обновление списка отмеченных элементов при изменении отметки
  /// </summary>
  private void OnReaderPropertyChanged( object? sender, System.ComponentModel.PropertyChangedEventArgs e ) {
    // Each notification counts as a change of IsChecked, so a repeated notification while checked
    // would add the same reader twice.
    var reader = ( Reader )sender!;
    if ( reader.IsChecked ) // Если элемент отмечен
       _selectedReaders.Add( reader ); // Добавить его в _selectedReaders
    else _selectedReaders.Remove( reader ); // Иначе удалить из _selectedReaders
    // Makes the Save button re-query CanSave after every change to the selection.
    _saveCommand.RaiseCanExecuteChanged();
  }
  #endregion

  #region Private Fields

  /// <summary>
  /// Ранее выбранные двери (обновляются при сохранении)
  /// </summary>
  private readonly List<Door> _selectedDoors;
  private readonly List<Reader> _selectedReaders;
  private readonly RelayCommand<NotClosingWindow> _saveCommand;
  #endregion

  #region Nested Classes

  /// <summary>
  /// Свойство IsChecked объекта Reader будет регулировать возможность добавить или удалить его из _selectedReaders по событию OnReaderPropertyChanged
  /// </summary>
  internal class Reader : BindableBase {
    /// <summary>
    /// Получить объект двери
    /// </summary>
    public Door Door { get; private set; }
    /// <summary>
    /// Имя двери
    /// </summary>
    public string? Name { get { return Door.Name; } }
    /// <summary>
    /// Отмечен ли элемент
    /// </summary>
    public bool IsChecked {
      get { return _isChecked; }
      set { SetProperty( ref _isChecked, value ); }
    } // IsChecked
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="door">Дверь</param>
    /// <param name="isChecked">Начальное состояние отметки</param>
    public Reader( Door door, bool isChecked ) {
      Door = door;
      // Sets the field directly so construction raises no PropertyChanged.
      _isChecked = isChecked;
    } // Reader
    #region Private Fields
    private bool      _isChecked;
    #endregion
  } // Reader

  #endregion
} // ReaderListWindowViewModel
