/*
 * A WPF configuration control for the client's panels. It loads them from MessagesSender into
 * lPanels, which feeds listViewPanels, and lets the user add, clone, reorder, rename and delete
 * panels. It also sets a panel's background from a PNG or a converted CAD file and previews the
 * normal and alarm zoom framing over that background. Selecting a list item sets lastPanel, which
 * the background, minimap, navigation-point and zoom handlers then act on. Most edits change the
 * plain List and rebind ItemsSource so the view picks the change up. Saving checks that names are
 * unique, renumbers SortingIndex by list position and sends the whole list back through
 * MessagesSender.
 */
namespace Calsavex.NIS.Client
{
    using Seldelor.Utilities.Bindable;
    using Client.QUASAREN2_Windows;
    using Calsavex.NIS.Client.Controls;
    using Calsavex.NIS.Common;
    using Calsavex.NIS.Common.ClientSide;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Windows.Input;
    using System.Threading;
    using System.Windows.Shapes;
    using System.Threading.Tasks;
    using System.IO;
    using Panel = Calsavex.NIS.Common.Panel;

    /// <summary>
    /// Interaction logic for ConfigPanels.xaml
    /// </summary>
    public partial class ConfigPanels : CfgControlWithPrimitiveValidation
    {
        #region Fields
        /// <summary>
        /// Pairs an element's id before cloning (odlNumber) with the id it gets afterwards
        /// (newNumber). BtClone_Click uses these pairs to repoint references to display elements
        /// inside the cloned panel.
        /// </summary>
        private class numberContainer
        {
            public long odlNumber { get; set; }
            public long newNumber { get; set; }
        }
        /// <summary>
        /// Proportions of the built-in default background. default_Click1 compares them with the
        /// panel's current background before switching to the default.
        /// </summary>
        private Proportions defaultBitmapProportions;
        /// <summary>
        /// Panel last added to the list view selection, or null before any selection. Clearing the
        /// selection does not reset it.
        /// </summary>
        private Panel lastPanel;
        /// <summary>
        /// Working set of panels that is both the list view's source and what gets saved. MoveItems
        /// replaces it with a newly sorted list, so don't cache the reference elsewhere.
        /// </summary>
        private List<Panel> lPanels;

        /// <summary>
        /// Monitor number that OpenPanelCmd passes to OpenPanelOnMonitor.
        /// </summary>
        private int currentMonitor;

        /// <summary>
        /// Set false while the navigation-point combo box is cleared and refilled. This keeps its
        /// SelectionChanged handler from writing DefaultNavigationPointId during Items.Clear,
        /// Items.Add and the initial index assignment.
        /// </summary>
        private bool isFilledAndSet;

        /// <summary>
        /// Background image captured by SetImages before the preview replaces
        /// image_panelBitmap.Source. PanelZoomPreview draws from this copy, so the overlays of one
        /// preview are not baked into the next.
        /// </summary>
        private ImageSource sourceOriginal;
        #endregion

        #region Constructors
        public ConfigPanels()
        {
            this.InitializeComponent();
            // XAML bindings, including the command properties below, resolve against this control
            // itself.
            this.DataContext = this;
            this.SetText();
            this.lPanels = MessagesSender.Instance.GetPanels();
            this.listViewPanels.ItemsSource = this.lPanels;

            this.stackConfigPanels.IsEnabled = true;
            this.defaultBitmapProportions = new Proportions(Visualization.DEFAULT_WIDTH, Visualization.DEFAULT_HEIGHT);
            // Validation is hooked here. SetText separately hooks textChangedName on the inner
            // text box, so one name edit runs both handlers.
            nTextBox_name.TextChanged += NTextBox_name_TextChanged;
        }



        #endregion

        #region Properties
        public int CurrentMonitor
        {
            get { return this.currentMonitor; }
            set { this.currentMonitor = value; }
        }

        /// <summary>
        /// Each read builds a new RelayCommand, and its can-execute predicate returns true for
        /// every parameter.
        /// </summary>
        public ICommand OpenPanelCmd
        {
            get { return new RelayCommand(new Action<object>(this.OpenPanelExecute), new Predicate<object>(this.CanOpenPanelExcute)); }
        }

        private bool CanOpenPanelExcute(object obj)
        {
            return true;
        }

        /// <summary>
        /// Parameters that are not a Panel are ignored; a panel opens in panels mode on
        /// CurrentMonitor.
        /// </summary>
        private void OpenPanelExecute(object obj)
        {
            if (obj is Panel)
                Visualization.Instance.OpenPanelOnMonitor((obj as Panel).Id,
                    TargetPanelMode.OpenInPanels, CurrentMonitor, null);
        }

        public ICommand SendPanelCmd
        {
            get { return new RelayCommand(new Action<object>(this.SendPanelExecute), new Predicate<object>(this.CanSendPanelExcute)); }
        }

        private bool CanSendPanelExcute(object obj)
        {
            return true;
        }

        /// <summary>
        /// Shows ScreensWindow, then reads the chosen screen from its view model once
        /// ControlInWindow returns. A screen value of 0 is treated as no choice, and nothing is
        /// opened.
        /// </summary>
        private void SendPanelExecute(object obj)
        {
            int iMon = 0;
            if (obj is Panel)
            {
                ScreensWindow ws1 = new ScreensWindow();
                Show.ControlInWindow(ws1);
                iMon = (ws1.DataContext as ScreensWindowViewModel).Screen;
                if (iMon == 0)
                {
                    return;
                }
                Visualization.Instance.OpenPanelOnMonitor((obj as Panel).Id, TargetPanelMode.OpenInPanels, iMon, null);
            }
        }

        public ICommand SaveCmd
        {
            get { return new RelayCommand(new Action<object>(this.SaveCmdExecute), new Predicate<object>(this.CanSaveCmdExcute)); }
        }

        private bool CanSaveCmdExcute(object obj)
        {
            return true;
        }

        private void SaveCmdExecute(object obj)
        {
            this.OnSave();
        }

        public ICommand RefreshCmd
        {
            get { return new RelayCommand(new Action<object>(this.RefreshCmdExecute), new Predicate<object>(this.CanRefreshCmdExcute)); }
        }

        private bool CanRefreshCmdExcute(object obj)
        {
            return true;
        }

        private void RefreshCmdExecute(object obj)
        {
            this.OnRefresh();
        }

        /// <summary>
        /// Clears the message first, then sets an error for an empty name and for a duplicate. A
        /// later Validate call replaces an earlier one. The checks run only while a panel is
        /// selected. A name counts as duplicated only when more than one panel in lPanels carries
        /// it.
        /// </summary>
        private void NTextBox_name_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.Validate(string.Empty);
            if (listViewPanels.SelectedIndex != -1)
            {
                if (this.nTextBox_name.textBox_Value.Text == string.Empty)
                {
                    this.Validate(Translation.dictionary.Instance["the name of panel can not be empty"]);
                }

                if (this.lPanels.Where(x => x.Name == this.nTextBox_name.textBox_Value.Text).Count() > 1)
                {
                    this.Validate(Translation.dictionary.Instance["There mustn't be two panels with the same name"]);
                }
            }
        }
        #endregion

        #region CfgControlWithPrimitiveValidation Members

        public override string WindowName
        {
            get { return Translation.dictionary.Instance["Panels"]; }
        }

        public override System.Windows.Size WindowSize
        {
            // Fixed host window size of 800 by 700 units.
            get { return new System.Windows.Size(800, 700); }
        }

        public override EnumButtons WindowButtons
        {
            get { return EnumButtons.Cancel | EnumButtons.Ok | EnumButtons.Refresh; }
        }

        /// <summary>
        /// Nothing is undone on cancel; edits in lPanels reach the server only through OnSave.
        /// </summary>
        internal override void OnCancel()
        {

        }

        internal override void OnSave()
        {
            this.TryToSave();
        }

        /// <summary>
        /// Discards local edits by reloading the list from the server. It selects the first panel
        /// when there is one, then disables stackConfigPanels after that selection is made.
        /// </summary>
        internal override void OnRefresh()
        {
            this.lPanels = MessagesSender.Instance.GetPanels();
            this.listViewPanels.ItemsSource = this.lPanels;
            if (this.listViewPanels.Items.Count > 0)
            {
                this.listViewPanels.SelectedIndex = 0;
            }
            this.stackConfigPanels.IsEnabled = false;
            this.defaultBitmapProportions = new Proportions(Visualization.DEFAULT_WIDTH, Visualization.DEFAULT_HEIGHT);
        }

        #endregion

        /// <summary>
        /// Fills control captions from the translation dictionary by key. The title colours match
        /// the preview: red for the alarm zoom, whose rectangle is drawn in red, and MediumBlue for
        /// the zoom and navigation point, drawn in blue.
        /// </summary>
        private void SetText()
        {
            this.nTextBox_name.Title = Translation.dictionary.Instance["Name"];
            this.button_Add.Content = Translation.dictionary.Instance["Add"];
            this.button_Del.Content = Translation.dictionary.Instance["Remove"];
            this.button_AddBitmap.Content = Translation.dictionary.Instance["Set background"];
            this.BtEditMode.Content = Translation.dictionary.Instance["Open in edit mode"];
            this.defaultButton.Content = Translation.dictionary.Instance["Default background"];
            this.BtClone.Content = Translation.dictionary.Instance["Clone"];
            this.BtOpenPanel.Content = Translation.dictionary.Instance["Open"];
            this.BtSendPanel.Content = Translation.dictionary.Instance["Send to monitor"];
            this.nComboBox_nvPoints.Title = Translation.dictionary.Instance["NavigationPoint"];
            this.nUpDown_Zoom.Title = Translation.dictionary.Instance["Zoom[%]"];
            this.nUpDown_AlarmZoom.Title = Translation.dictionary.Instance["ZoomInAlarm[%]"];
            this.minimapCheckbox.Content = Translation.dictionary.Instance["Minimap"];
            this.scrollZoommEnableCheckbox.Content = Translation.dictionary.Instance["Turn off zoom"];
            this.minimapBackgroundCheckbox.Content = Translation.dictionary.Instance["Background minimap"];
            this.chbBackgroundElement.Content = Translation.dictionary.Instance["Display Elements"];
            this.lblIsActualBackgroundElements.Content = "* " + Translation.dictionary.Instance["Option is available when you make changes on the panel"];

            this.nTextBox_name.textBox_Value.TextChanged += textChangedName;

            this.nUpDown_AlarmZoom.textBlock_Title.Foreground = Brushes.Red;
            this.nUpDown_Zoom.textBlock_Title.Foreground = Brushes.MediumBlue;
            this.nComboBox_nvPoints.textBlock_Title.Foreground = Brushes.MediumBlue;
        }

        /// <summary>
        /// The list view is locked while the name is empty, so the selection cannot move away from
        /// a panel left without a name.
        /// </summary>
        private void textChangedName(object sender, TextChangedEventArgs e)
        {
            if (this.nTextBox_name.textBox_Value.Text != string.Empty)
            {
                this.listViewPanels.IsEnabled = true;
            }
            else
            {
                this.listViewPanels.IsEnabled = false;
            }
        }

        /// <summary>
        /// AllOk shows its own message on failure, and in that case nothing is sent. Before
        /// sending, each SortingIndex is rewritten to the panel's list position; for example, three
        /// panels in order C, A, B get 0, 1, 2, which keeps the order set with up/down.
        /// </summary>
        private void TryToSave()
        {
            if (this.AllOk)
            {
                this.AddNewPanelsToLogedUser();

                for (int i = 0; i < this.lPanels.Count; i++)
                {
                    this.lPanels[i].SortingIndex = i;
                }

                MessagesSender.Instance.SavePanels(this.lPanels);
            }
        }

        /// <summary>
        /// Every panel in the list, new or existing, goes to UserPanels.AddPanelOrRefreshBackground
        /// before the save.
        /// </summary>
        private void AddNewPanelsToLogedUser()
        {
            foreach (var item in this.lPanels)
            {
                UserPanels.Instance.AddPanelOrRefreshBackground(item);
            }
        }

        /// <summary>
        /// Acts only when a panel is selected. The chosen file is converted into a TransferedFile,
        /// limited to 30000000 bytes and skipped silently when its length is 0, which is the result
        /// of a declined or failed CAD conversion. The proportion question is asked only if the
        /// panel already has visual elements. After that, the old generated background file is
        /// removed, the bitmap is stored and its id is assigned, and the images and preview are
        /// redrawn.
        /// </summary>
        private async void button_AddBitmap_Click(object sender, RoutedEventArgs e)
        {
            if (this.lastPanel != null)
            {
                var openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.DefaultExt = ".png;.dwg;.dxf";
                openFileDialog.Filter = "Image (.png, .dwg, .dxf)|*.png;*.dwg;*.dxf";

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var transferedFile = await TransferFileAsync(openFileDialog.FileName);

                    if (transferedFile.FileLength <= 30000000)
                    {
                        if (transferedFile.FileLength > 0)
                        {
                            if (this.lastPanel.LVisulaElements.Count == 0 ||
                                GlobalMethods.ProportionsCheckingAsk(this.lastPanel.ProportionsOfBackground,
                                    transferedFile.ProportionsOfImage))
                            {
                                // Deletes the generated background file before BitmapId changes.
                                RemoveBeckgroundElem(this.lastPanel);

                                this.lastPanel.BitmapId = MessagesSender.Instance.SaveBitmap(transferedFile);
                                SetImages(this.lastPanel);
                                // SetImages defers its work to the dispatcher, so this preview
                                // runs first, and SetImages draws the preview again once it has
                                // loaded the new image.
                                SetZoomPreview(this.lastPanel);
                            }
                        }
                    }
                    else
                    {
                        MessageWindow.Show(
                            Translation.dictionary.Instance["File is too large. File size must be less than 30 MB."],
                            MessageBoxButton.OK);
                    }
                }
            }
        }

        /// <summary>
        /// Метод що конвектує файли в TransferedFile
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private async Task<TransferedFile> TransferFileAsync(string fileName)
        {
            TransferedFile file = new TransferedFile();

            // The extension test is an ordinal, case-sensitive string comparison: only lower-case
            // ".dwg" and ".dxf" go through CAD conversion, and every other file is read as is.
            if (System.IO.Path.GetExtension(fileName) == ".dwg"
                    || System.IO.Path.GetExtension(fileName) == ".dxf")
            {
                MemoryStream stream = await FormatCadToMemoryStream(fileName);
                // An empty stream (the dialog was declined, the conversion was cancelled or
                // produced nothing) leaves the file without a buffer.
                if (stream.Length > 0)
                {
                    file.BufferFromMemoryStream(stream);
                }
            }
            else
            {
                file.BufferFromFile(fileName);
            }
            return file;
        }
        /// <summary>
        /// Метод що створює потік MemoryStream з файлу CAD 
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private async Task<MemoryStream> FormatCadToMemoryStream(string fileName)
        {
            // The progress window is created on the calling thread; later work reaches the UI
            // through Application.Current.Dispatcher.
            ProgressBarWindow progressWindow = new ProgressBarWindow();
            MemoryStream stream = new MemoryStream();

            // The conversion runs on a pool thread. Dispatcher.Invoke blocks that thread until the
            // modal properties dialog closes, so IsAcceptProperties is read only after the user
            // has answered.
            await Task.Run(() =>
            {
                //Показуємо діалогове вікно з потрібними параметрами
                PropertiesConverterCADViewModel windowViewModel = new PropertiesConverterCADViewModel(fileName);
                Application.Current.Dispatcher.Invoke(() => {
                    PropertiesConverterCADWindow window = new PropertiesConverterCADWindow();
                    window.DataContext = windowViewModel;
                    window.ShowDialog(); //чекаємо поки натисне 
                    progressWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    progressWindow.ReporterStatus(Translation.dictionary.Instance["Working"],0);
                });

                // If the properties are not accepted, stream stays the empty MemoryStream created
                // above.
                if (windowViewModel.IsAcceptProperties)
                {
                    Application.Current.Dispatcher.Invoke(() => {
                        progressWindow.Show(); //Відбувається конвертування CAD у png
                    });

                    MemoryStream streamImg;
                    // The default-size overload lets the converter pick the image size; otherwise
                    // the width and height from the dialog are passed.
                    if (windowViewModel.IsDefaultSize)
                    {
                        streamImg = Client.Converters.AsposeCADConverter.ConvertCadToPng(fileName, windowViewModel.SelectedLayers, windowViewModel.BackgroundColor, windowViewModel.DrawingColor);
                    }
                    else
                    {
                        streamImg = Client.Converters.AsposeCADConverter.ConvertCadToPng(fileName, windowViewModel.Width, windowViewModel.Height, windowViewModel.SelectedLayers, windowViewModel.BackgroundColor, windowViewModel.DrawingColor);
                    }

                    // A cancel in the progress window discards even a non-empty result, and the
                    // method returns the empty stream.
                    if (streamImg.Length > 0 && progressWindow.IsCancle ==false)
                    {
                        stream = streamImg;
                        progressWindow.ReporterStatus(Translation.dictionary.Instance["Complete"],100);
                    }
                    else
                    {
                        progressWindow.ReporterStatus(Translation.dictionary.Instance["Error"], 100);
                    }
                }
            });

            return stream;
        }

        /// <summary>
        /// Метод, що видаляє фонове зображення із елементів
        /// </summary>
        /// <param name="panel"></param>
        private void RemoveBeckgroundElem(Panel panel)
        {
            // Runs only when the panel has a generated background (BitmapBackgroundId not 0). The
            // "Panels\back" + Id + ".png" path is built from lastPanel's Id and deleted through
            // MessagesSender and through GlobalMethods.
            if (panel != null && panel.BitmapBackgroundId != 0)
            {
                var fileName = @"Panels\back" + lastPanel.Id + ".png";
                MessagesSender.Instance.RemoveFile(fileName);
                GlobalMethods.RemoveFile(fileName);
            }
        }

        #region Кнопки відкриття панелі і панель 
        /// <summary>
        /// Index 0 is always the translated "Center" entry, followed by the panel's
        /// NavigationPointElement items. GetIndexOfNavigationPoint relies on this layout.
        /// isFilledAndSet stays false until the selection and preview are set.
        /// </summary>
        private void FillAndSetNavigationPointsComboBox(Panel panel)
        {
            this.isFilledAndSet = false;

            this.nComboBox_nvPoints.Items.Clear();
            this.nComboBox_nvPoints.Items.Add(Translation.dictionary.Instance["Center"]);

            var lNvPoint = panel.GetElementsOfType<NavigationPointElement>();
            foreach (var element in lNvPoint)
            {
                this.nComboBox_nvPoints.Items.Add(element);
            }

            this.nComboBox_nvPoints.SelectedIndex = GetIndexOfNavigationPoint(panel.DefaultNavigationPointId);
            SetZoomPreview(panel);
            this.isFilledAndSet = true;
        }

        /// <summary>
        /// Показати попередній перегляд масштабу панелі
        /// </summary>
        /// <param name="panel"></param>
        private void SetZoomPreview(Panel panel)
        {
            // Guards against calls before both zoom controls exist and against a null lastPanel.
            if (this.nUpDown_AlarmZoom != null && this.nUpDown_Zoom != null && panel != null)
            {
                double xOffset, yOffset;
                List<Point> listPoint;

                // The offsets come back as fractions of the image size. PanelZoomPreview
                // multiplies them by the pixel width and height; for example, xOffset 0.25 on a
                // 400-wide image gives x = 100.
                panel.GetNavigationPointOffsetPosition(panel.ZoomPointId, out xOffset, out yOffset, out listPoint);
                image_panelBitmap.Source = this.PanelZoomPreview(panel, xOffset, yOffset, listPoint);
            }
        }
        private BitmapSource PanelZoomPreview(Panel panel, double xOffset, double yOffset, List<Point> listPoint)
        {
            //Размеры
            var width = (int)this.image_panelBitmap.ActualWidth;
            // The actual size is 0 before layout, so the method returns null then, which clears
            // the image.
            var height = (int)this.image_panelBitmap.ActualHeight;

            if (width > 0 && height > 0)
            {
                //Битмап на котором все отрисуется
                RenderTargetBitmap rtbmp = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);

                //Прямоугольник для рисования
                Rect drawRect = new Rect(0, 0, width, height);

                //Создать визуалбл объект для рисовния
                DrawingVisual drawVisual = new DrawingVisual();

                //Отрисовка визуала
                using (DrawingContext dc = drawVisual.RenderOpen())
                {
                    // Draws sourceOriginal, the raw background, but only while the image control
                    // still has a source.
                    if (this.image_panelBitmap.Source != null)
                    {
                        dc.DrawImage(this.sourceOriginal, drawRect);
                    }

                    Drawing dg = ZoomDefaultPreview(new Point(xOffset * width, yOffset * height));
                    dc.DrawDrawing(dg);

                    // The alarm framing is always centred on the middle of the image, whatever the
                    // navigation point.
                    Drawing dga = ZoomAlarmPreview(new Point(0.5 * width, 0.5 * height));
                    dc.DrawDrawing(dga);

                    // Other navigation points are drawn as small dots only when the panel reports
                    // some.
                    if (listPoint != null && listPoint.Count > 0)
                    {
                        Drawing dgb = DravAnotherNavigationPoint(width, height, listPoint);
                        dc.DrawDrawing(dgb);
                    }
                }
                rtbmp.Render(drawVisual);
                return rtbmp;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Показати на панелі де буде виділено елемент
        /// </summary>
        /// <param name="nvPoint"></param>
        /// <returns></returns>
        private Drawing ZoomDefaultPreview(Point nvPoint)
        {
            //Точка навигации
            var myPen = new Pen(Brushes.PaleTurquoise, 2.5);
            // The navigation point is a filled dot of radius 3 with a pale outline 2.5 wide.
            GeometryDrawing gd = new GeometryDrawing(Brushes.MediumBlue, myPen,
                                                        new EllipseGeometry(nvPoint, 3, 3));
            //Значение
            double zoomValue;
            //Вначения пуктирной линии
            if (!double.TryParse(nUpDown_Zoom.TBMain.Text, out zoomValue))
            {
                zoomValue = nUpDown_Zoom.Value;
            }
            // 100 divided by the zoom percent gives the visible fraction: 200% gives 0.5, a
            // rectangle half the image's width and height.
            var rectDefVie = GetRectangleView(nvPoint, 100 / zoomValue);
            var myMockPen = new Pen(Brushes.MediumBlue, 1.0) { DashStyle = new DashStyle(new double[] { 3.0, 6.0 }, 0) };
            GeometryDrawing gdDev = new GeometryDrawing(Brushes.Transparent, myMockPen, new RectangleGeometry(rectDefVie));
            return new DrawingGroup() { Children = { gd, gdDev } };
        }
        /// <summary>
        /// На якщо буде тривога, то покаже вона на панелі де буде показано
        /// </summary>
        /// <param name="nvPoint"></param>
        /// <returns></returns>
        private Drawing ZoomAlarmPreview(Point nvPoint)
        {

            //Вначения пуктирной линии
            double zoomValue;
            // The text is parsed the same way as in ZoomDefaultPreview; if parsing fails, the
            // fallback reads nUpDown_Zoom.Value.
            if (!double.TryParse(nUpDown_AlarmZoom.TBMain.Text, out zoomValue))
            {
                zoomValue = nUpDown_Zoom.Value;
            }
            var rectAlarmView = GetRectangleView(nvPoint, 100 / zoomValue);

            // Dash offset 1.5 shifts the red dashes against the blue pattern, which starts at
            // offset 0.
            var myMockPen = new Pen(Brushes.Red, 1.0) { DashStyle = new DashStyle(new double[] { 3.0, 6.0 }, 1.5) };
            return new GeometryDrawing(Brushes.Transparent, myMockPen, new RectangleGeometry(rectAlarmView));
        }
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="listPoint"></param>
        /// <returns></returns>
        private Drawing DravAnotherNavigationPoint(int width, int height, List<Point> listPoint)
        {
            // Scales each fractional point to pixels and draws a filled dot of radius 2, all
            // collected in one group.
            DrawingGroup drawingGroup = new DrawingGroup();

            foreach (var itemPoint in listPoint)
            {
                var point = new Point(itemPoint.X * width, itemPoint.Y * height);
                GeometryDrawing gd = new GeometryDrawing(Brushes.MediumBlue, new Pen(), new EllipseGeometry(point, 2, 2));
                drawingGroup.Children.Add(gd);
            }
            return drawingGroup;
        }
        /// <summary>
        /// Валиботи діапазон показу
        /// </summary>
        /// <param name="nvPointXY"></param>
        /// <param name="zoomValue"></param>
        /// <returns></returns>
        private Rect GetRectangleView(Point nvPointXY, double zoomValue)
        {
            // Builds a rectangle sized as the fraction of the image and centred on the point, then
            // shifts it inside the image with a 0.5 margin and trims 0.5 on each corrected side.
            // For example, a 400 by 300 image, fraction 0.5 and point (50,150) give 200 by 150 at
            // (-50,75). The left correction moves it by 50.5 to a left edge of 0.5 and a width of
            // 199.5. The other edges already fit.
            var width = (int)this.image_panelBitmap.ActualWidth;
            var height = (int)this.image_panelBitmap.ActualHeight;

            Size sizeInPixel = new Size(zoomValue * width, zoomValue * height);

            //Точка начала прорисовки
            Point defaultLeftTop = Point.Add(nvPointXY, new Vector(-sizeInPixel.Width / 2, -sizeInPixel.Height / 2));
            Rect rectDefView = new Rect(defaultLeftTop, sizeInPixel);

            //Коригирование лесной части
            if (rectDefView.Left < 0.5)
            {
                double _offsetX = 0.5 - rectDefView.Left;
                rectDefView.Offset(_offsetX, 0);
                rectDefView.Width -= 0.5;
            }

            //Коригирование вверхней части
            if (rectDefView.Top < 0.5)
            {
                double _offsetX = 0.5 - rectDefView.Top;
                rectDefView.Offset(0, _offsetX);
                rectDefView.Height -= 0.5;
            }

            //Коригирование праввой части
            if (rectDefView.Right > width - 0.5)
            {
                // Worked case: when Right exceeds width - 0.5 by some amount d, moving by 0.5 - d
                // puts Right at width, and trimming 0.5 ends it at width - 0.5.
                double _offsetX = rectDefView.Right - (width - 0.5);
                rectDefView.Offset(-_offsetX + 0.5, 0);
                rectDefView.Width -= 0.5;
            }

            //Коригирование външней части
            if (rectDefView.Bottom > height - 0.5)
            {
                double _offsetX = rectDefView.Bottom - (height - 0.5);
                rectDefView.Offset(0, -_offsetX + 0.5);
                rectDefView.Height -= 0.5;
            }

            return rectDefView;
        }

        /// <summary>
        /// Only additions are handled, so deselection leaves lastPanel and the controls as they
        /// were. SetImages is queued to the dispatcher, while the zoom defaults and the navigation
        /// combo box update at once.
        /// </summary>
        private void listView_panels_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                this.stackConfigPanels.IsEnabled = true;
                if (e.AddedItems[0] is Panel)
                {
                    this.lastPanel = (Panel)e.AddedItems[0];

                    if (lastPanel != null)
                    {
                        SetImages(this.lastPanel);
                        SetControls(this.lastPanel);

                        FillAndSetNavigationPointsComboBox(this.lastPanel);
                    }
                }
            }
        }

        /// <summary>
        /// The search starts at 1 to skip the "Center" entry. A null id, or an id not found among
        /// the panel's navigation points, gives 0, which is Center.
        /// </summary>
        private int GetIndexOfNavigationPoint(long? nvPointId)
        {
            int index = 0;
            if (nvPointId.HasValue)
            {
                for (int i = 1; i < this.nComboBox_nvPoints.Items.Count; i++)
                {
                    if ((this.nComboBox_nvPoints.Items[i] as NavigationPointElement).Id == nvPointId.Value)
                    {
                        index = i;
                        break;
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// The thread only posts back to the UI thread at Background priority, which runs after
        /// pending layout and render work, so ActualWidth is usually set when the preview is built.
        /// The generated element background is used only when both flags are true; otherwise
        /// ObtainBackground draws at the image height. sourceOriginal is taken before
        /// SetZoomPreview replaces the image source.
        /// </summary>
        private void SetImages(Panel panel)
        {
            new Thread(() =>
            {
                if (panel != null)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        // Re-reads the checkbox's IsEnabled binding for the newly selected panel.
                        chbBackgroundElement.GetBindingExpression(Button.IsEnabledProperty).UpdateTarget();
                        if (panel.IsBackgroundElements == true && panel.IsActualBackgroundElements == true)
                        {
                            var imageBrush = panel.BackgroundElements;
                            image_panelBitmap.Source = imageBrush.ImageSource;
                            Preview.Source = imageBrush.ImageSource;
                        }
                        else
                        {
                            var imageBrush = panel.ObtainBackground(0, image_panelBitmap.Height);
                            image_panelBitmap.Source = imageBrush.ImageSource;
                            Preview.Source = imageBrush.ImageSource;
                        }

                        if (panel.ZoomPreviewEnabled && panel.IsBackgroundMinimap)
                        {
                            FillMinimap(panel);
                        }

                        grid.IsEnabled = true;
                        this.sourceOriginal = image_panelBitmap.Source;
                        // Forces layout so the size read by the preview is current.
                        this.stackConfigPanels.UpdateLayout();
                        SetZoomPreview(panel);
                    }, DispatcherPriority.Background);
                }
            }).Start();
        }

        private void FillMinimap(Panel panel)
        {
            // The minimap gets a background rendered at the rectangle's own width and height.
            this.rectangleMiniMap.Fill = panel.ObtainBackground(rectangleMiniMap.Width, rectangleMiniMap.Height);
        }

        private void SetImageMinimap(Panel panel)
        {
            if (panel != null)
            {
                FillMinimap(panel);
                rectangleMiniMap.UpdateLayout();
            }
        }

        private void CheckMnimapBecground(object sender, RoutedEventArgs e)
        {
            // IsChecked is cast straight to bool; the minimap is filled only when it is checked.
            if ((bool)minimapBackgroundCheckbox.IsChecked)
            {
                SetImageMinimap(lastPanel);
            }
        }

        private void chbBackgroundElement_Click(object sender, RoutedEventArgs e)
        {
            if (lastPanel != null)
            {
                SetImages(this.lastPanel);
                SetControls(this.lastPanel);
                FillAndSetNavigationPointsComboBox(this.lastPanel);
            }
        }

        private void SetMinimapBackgruound(object sender, RoutedEventArgs e)
        {
            SetImageMinimap(lastPanel);
        }

        private void UndoMnimapBackground(object sender, RoutedEventArgs e)
        {
            rectangleMiniMap.Fill = null;
            rectangleMiniMap.UpdateLayout();
        }

        /// <summary>
        /// A missing zoom or alarm zoom becomes 100 on the panel itself. UpdateTarget then makes
        /// the up-downs re-read both values, including defaults just written.
        /// </summary>
        private void SetControls(Panel panel)
        {
            if (!panel.Zoom.HasValue)
            {
                panel.Zoom = 100;
            }
            if (!panel.ZoomInAlarm.HasValue)
            {
                panel.ZoomInAlarm = 100;
            }
            nUpDown_Zoom.GetBindingExpression(NDoubleTextBox.ValueProperty).UpdateTarget();
            nUpDown_AlarmZoom.GetBindingExpression(NDoubleTextBox.ValueProperty).UpdateTarget();
        }

        /// <summary>
        /// With index -1 the new panel is appended; any other index inserts it there, moving the
        /// selected panel down. The default name is "NewPanel" followed by the panel's Id.
        /// Rebinding ItemsSource makes the view show the changed list, and selecting the new panel
        /// runs the selection handler.
        /// </summary>
        private void InitializeNewPanel(int index = -1)
        {
            if (this.lPanels != null)
            {
                this.listViewPanels.UnselectAll();
                this.nTextBox_name.Value = "";
                Panel newPanel = new Panel("NewPanel");
                newPanel.Name += newPanel.Id;
                newPanel.Zoom = 100;
                newPanel.ZoomInAlarm = 100;
                newPanel.ZoomPreviewEnabled = true;
                newPanel.IsBackgroundElements = true;

                if (index == -1)
                {
                    image_panelBitmap.Visibility = Visibility.Visible;
                    this.lPanels.Add(newPanel);
                }
                else
                {
                    this.lPanels.Insert(index, newPanel);
                }

                this.listViewPanels.ItemsSource = null;
                this.listViewPanels.ItemsSource = this.lPanels;
                this.listViewPanels.SelectedItem = newPanel;
                this.stackConfigPanels.IsEnabled = true;
            }
        }

        /// <summary>
        /// With a selection, the current name must be non-empty and begin with a letter, a digit or
        /// a literal '|' (the pipe sits inside the character class). The new panel is then inserted
        /// at the selected index. A failing name shows a message if the list has items, and
        /// otherwise appends. Without a selection, the new panel is always appended.
        /// </summary>
        private void button_New_Click(object sender, RoutedEventArgs e)
        {
            if (this.listViewPanels.SelectedIndex != -1)
            {
                if (this.nTextBox_name.textBox_Value.Text != string.Empty)
                {
                    System.Text.RegularExpressions.Regex lDigitOrLetterRegexObject = new System.Text.RegularExpressions.Regex(@"^[\p{L}|\p{N}].*");
                    if (lDigitOrLetterRegexObject.IsMatch(this.nTextBox_name.textBox_Value.Text))
                    {

                        int insertionindex = this.listViewPanels.SelectedIndex;
                        InitializeNewPanel(insertionindex);

                    }
                    else
                    {
                        if (this.listViewPanels.Items.Count > 0)
                        {
                            MessageWindow.Show(Translation.dictionary.Instance["the name of panel can not be empty"], MessageBoxButton.OK);
                        }
                        else
                        {
                            InitializeNewPanel();
                        }
                    }
                }
                else
                {
                    if (this.listViewPanels.Items.Count > 0)
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["the name of panel can not be empty"], MessageBoxButton.OK);
                    }
                    else
                    {
                        InitializeNewPanel();
                    }
                }
            }
            else
            {
                InitializeNewPanel();
            }

        }
        /// <summary>
        /// Asks for confirmation first. The selected panel is removed from the list and its
        /// generated background file deleted. The last remaining panel is then selected, or, with
        /// none left, the image is hidden and editing disabled.
        /// </summary>
        private void deletePanel()
        {
            if (MessageWindow.Show(Translation.dictionary.Instance["Are you sure you want to delete element"],
                                   Translation.dictionary.Instance["TORLAREN"],
                                   MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // The panel is read before Remove, while it is still the selection, and is then
                // passed on to RemoveBeckgroundElem.
                var item = (Panel)listViewPanels.SelectedItem;

                this.lPanels.Remove(listViewPanels.SelectedItem as Panel);
                RemoveBeckgroundElem(item);
                this.listViewPanels.ItemsSource = null;
                this.listViewPanels.ItemsSource = this.lPanels;

                if (this.lPanels.Count > 0)
                {
                    this.listViewPanels.SelectedIndex = lPanels.Count - 1;
                }
                else
                {
                    image_panelBitmap.Visibility = Visibility.Hidden;

                    this.nComboBox_nvPoints.SelectedValue = null;
                    this.stackConfigPanels.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// The name check matches button_New_Click. Only when a panel is selected and names are
        /// unique does it save, close the host window if a CloseWindow handler is set, and open the
        /// selected panel in edit mode on the screen with index AllScreens.Length - 1.
        /// </summary>
        private void BtEditMode_Click(object sender, RoutedEventArgs e)
        {
            if (this.nTextBox_name.textBox_Value.Text != string.Empty)
            {

                System.Text.RegularExpressions.Regex lDigitOrLetterRegexObject = new System.Text.RegularExpressions.Regex(@"^[\p{L}|\p{N}].*");
                if (lDigitOrLetterRegexObject.IsMatch(this.nTextBox_name.textBox_Value.Text))
                {
                    if (this.listViewPanels.SelectedItem != null
                    && this.listViewPanels.SelectedItem is Panel
                    && this.AllOk)
                    {
                        this.Cursor = Cursors.Wait;
                        this.OnSave();

                        if (this.CloseWindow != null)
                        {
                            this.CloseWindow();
                        }

                        // The selected panel is read after the window-closing call and then passed
                        // to OpenPanelOnMonitor.
                        Panel p = this.listViewPanels.SelectedItem as Panel;
                        Visualization.Instance.OpenPanelOnMonitor(p.Id, TargetPanelMode.OnEditPanel, System.Windows.Forms.Screen.AllScreens.Length - 1, null);
                        this.Cursor = Cursors.Arrow;
                    }
                }
                else
                {
                    MessageWindow.Show(Translation.dictionary.Instance["the name of panel can not be empty"], MessageBoxButton.OK);
                }
            }
            else
            {
                MessageWindow.Show(Translation.dictionary.Instance["the name of panel can not be empty"], MessageBoxButton.OK);
            }

        }

        /// <summary>
        /// Checks each panel's name against the whole list and stops at the first duplicate.
        /// Reading the property shows a message box in that case. For names A, B, A, index 0
        /// already finds two matches and returns false. An empty list returns true.
        /// </summary>
        public bool AllOk
        {
            get
            {
                bool isAllRight = true;
                int idx = 0;
                while (isAllRight && idx < this.lPanels.Count)
                {
                    if (this.lPanels.Where(panel => this.lPanels[idx].Name == panel.Name).Count() > 1)
                    {
                        isAllRight = false;
                        MessageWindow.Show(Translation.dictionary.Instance["There mustn't be two panels with the same name"], MessageBoxButton.OK);
                    }
                    idx++;
                }
                return isAllRight;
            }
        }

        /// <summary>
        /// Writes 0 to BitmapId for the default background. If the panel has elements,
        /// GlobalMethods.ProportionsCheckingAsk is called first with its proportions and the
        /// default ones. Rebinding and selecting lastPanel again runs the selection handler, which
        /// reloads the images.
        /// </summary>
        private void default_Click1(object sender, RoutedEventArgs e)
        {
            if (this.lastPanel != null)
            {
                if (this.lastPanel.LVisulaElements.Count == 0 ||
                                GlobalMethods.ProportionsCheckingAsk(this.lastPanel.ProportionsOfBackground,
                                    this.defaultBitmapProportions))
                {
                    this.lastPanel.BitmapId = (long)0;
                    this.listViewPanels.ItemsSource = null;
                    this.listViewPanels.ItemsSource = this.lPanels;
                    this.listViewPanels.SelectedItem = lastPanel;
                    this.stackConfigPanels.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Moving is allowed only below the top; MoveItems rebinds the list, so the moved panel is
        /// selected again and scrolled into view.
        /// </summary>
        private void up_Click(object sender, RoutedEventArgs e)
        {
            var selectedIndex = this.listViewPanels.SelectedIndex;
            if (selectedIndex > 0)
            {
                this.MoveItems(selectedIndex, selectedIndex - 1);
                this.listViewPanels.SelectedIndex = selectedIndex - 1;
                this.listViewPanels.ScrollIntoView(this.listViewPanels.SelectedItem);
            }
        }

        private void down_Click(object sender, RoutedEventArgs e)
        {
            var selectedIndex = this.listViewPanels.SelectedIndex;
            // The second condition keeps the last panel from being moved down.
            if (selectedIndex >= 0 && selectedIndex + 1 < this.lPanels.Count)
            {
                this.MoveItems(selectedIndex + 1, selectedIndex);
                this.listViewPanels.SelectedIndex = selectedIndex + 1;
                this.listViewPanels.ScrollIntoView(this.listViewPanels.SelectedItem);
            }
        }

        /// <summary>
        /// Swaps two neighbours by lowering one SortingIndex and raising the other, then rebuilding
        /// lPanels with a stable OrderBy. This acts as a swap when the two values are consecutive,
        /// as TryToSave leaves them; for example, 2 and 1 become 1 and 2.
        /// </summary>
        private void MoveItems(int indexOfItemToMoveUp, int indexOfItemToMoveDown)
        {
            var panelToUp = this.lPanels[indexOfItemToMoveUp];
            var panelToDown = this.lPanels[indexOfItemToMoveDown];
            panelToUp.SortingIndex = panelToUp.SortingIndex - 1;
            panelToDown.SortingIndex = panelToDown.SortingIndex + 1;

            this.lPanels = this.lPanels.OrderBy(x => x.SortingIndex).ToList();

            this.listViewPanels.ItemsSource = null;
            this.listViewPanels.ItemsSource = this.lPanels;
        }

        /// <summary>
        /// Builds a copy of the selected panel with a name unique among current names. It copies
        /// the settings, copies the generated background file on the server when it is current, and
        /// deep-clones every visual element. The copy is appended at the end and selected.
        /// </summary>
        private void BtClone_Click(object sender, RoutedEventArgs e)
        {
            if (this.listViewPanels.SelectedItem is Panel)
            {
                var sourcePanel = this.listViewPanels.SelectedItem as Panel;

                Panel panel = new Panel(Tools.GenereteUniqueName(this.lPanels.Select(x => x.Name).ToList(), sourcePanel.Name));


                panel.BitmapId = sourcePanel.BitmapId;
                panel.Zoom = sourcePanel.Zoom;
                panel.ZoomInAlarm = sourcePanel.ZoomInAlarm;
                panel.DefaultNavigationPointId = sourcePanel.DefaultNavigationPointId;
                panel.ScrollZoomDisabled = sourcePanel.ScrollZoomDisabled;
                panel.ZoomPreviewEnabled = sourcePanel.ZoomPreviewEnabled;
                panel.IsBackgroundMinimap = sourcePanel.IsBackgroundMinimap;
                panel.BitmapBackgroundId = sourcePanel.BitmapBackgroundId;
                panel.IsBackgroundElements = sourcePanel.IsBackgroundElements;
                panel.LastMainCanvasSize = sourcePanel.LastMainCanvasSize;
                if (sourcePanel.IsActualBackgroundElements == true)
                {
                    var nameBackFile = @"Panels\back";
                    var fileOld = nameBackFile + sourcePanel.Id + ".png";
                    var newFile = nameBackFile + panel.Id + ".png";
                    MessagesSender.Instance.CopyFile(fileOld, newFile);
                }

                foreach (var item in sourcePanel.LVisulaElements)
                {
                    panel.LVisulaElements.Add(item.Clone() as VisualElement);
                }

                // Navigation points keep their ids, so the copied DefaultNavigationPointId stays
                // valid. Every other element gets a new id from Kernel.GetNewId, and display
                // elements record their old and new ids.
                var LNumber = new List<numberContainer>(); //(odlNumber, newNumber)
                foreach (var item in panel.LVisulaElements)
                {
                    if (!(item is NavigationPointElement))
                    {
                        var odlNumber = item.Id;
                        item.Id = Kernel.GetNewId();
                        if (item is DisplayElement)
                        {
                            LNumber.Add(new numberContainer() { newNumber = item.Id, odlNumber = odlNumber });
                        }
                    }
                }

                // Repoints stream, PTZ and play elements from the source panel's displays to the
                // cloned ones; for example, a display going from id 10 to 57 makes a stream with
                // DisplayId 10 use 57.
                foreach (var itemLNumber in LNumber)
                {
                    var odlNumber = itemLNumber.odlNumber;
                    var newNumber = itemLNumber.newNumber;
                    foreach (var visElem in panel.LVisulaElements)
                    {
                        if (visElem is StreamElement)
                        {
                            var streamElement = (visElem as StreamElement);
                            if (streamElement.DisplayId == odlNumber)
                            {
                                streamElement.DisplayId = newNumber;
                            }
                        }
                        if (visElem is PTZControlElement)
                        {
                            var PTZ = (visElem as PTZControlElement);
                            if (PTZ.DisplayId == odlNumber)
                            {
                                PTZ.DisplayId = newNumber;
                            }
                        }
                        if (visElem is PlayElement)
                        {
                            var PlayElement = (visElem as PlayElement);
                            if (PlayElement.DisplayId == odlNumber)
                            {
                                PlayElement.DisplayId = newNumber;
                            }
                        }
                    }
                }
                this.lPanels.Add(panel);
                this.listViewPanels.ItemsSource = null;
                this.listViewPanels.ItemsSource = this.lPanels;
                this.listViewPanels.SelectedItem = panel;
            }
        }

        private void nComboBox_nvPoints_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored while the combo box is being filled. Choosing "Center", the string entry,
            // stores null as the default point.
            if (this.isFilledAndSet)
            {
                if (this.nComboBox_nvPoints.SelectedValue is NavigationPointElement)
                {
                    this.lastPanel.DefaultNavigationPointId = (this.nComboBox_nvPoints.SelectedValue as NavigationPointElement).Id;
                }
                else
                {
                    this.lastPanel.DefaultNavigationPointId = null;
                }

                this.SetZoomPreview(lastPanel);
            }
        }

        private void nUpDown_Zoom_TextChanged(object sender, TextChangedEventArgs e)
        {
            double zoomValue;
            if (this.nUpDown_Zoom != null && this.nUpDown_Zoom.TBMain.Text != null
                && double.TryParse(this.nUpDown_Zoom.TBMain.Text, out zoomValue))
            {
                // Redraws only for parseable values from 100 to 1000, so visible fractions stay
                // between 0.1 and 1.
                if (zoomValue >= 100 && zoomValue <= 1000)
                {
                    SetZoomPreview(this.lastPanel);
                }
            }
        }

        private void nUpDown_AlarmZoom_TextChanged(object sender, TextChangedEventArgs e)
        {
            double zoomValue;
            if (this.nUpDown_AlarmZoom != null && this.nUpDown_AlarmZoom.TBMain.Text != null
                && double.TryParse(this.nUpDown_AlarmZoom.TBMain.Text, out zoomValue))
            {
                // Same 100 to 1000 range as the normal zoom.
                if (zoomValue >= 100 && zoomValue <= 1000)
                {
                    SetZoomPreview(this.lastPanel);
                }
            }
        }

        private void CommandBinding_CanDeletePanel(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (this.listViewPanels != null)
            {
                // Deletion is allowed only when a Panel is selected; the null check covers calls
                // before the list view exists.
                e.CanExecute = this.listViewPanels.SelectedItem != null && this.listViewPanels.SelectedItem is Panel;
            }
        }

        private void CommandBinding_DeletePanel(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.deletePanel();
        }

        private void tabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reloads lastPanel's images on every tab change; SetImages does nothing for a null
            // panel.
            SetImages(this.lastPanel);
        }
    }
    #endregion
}
