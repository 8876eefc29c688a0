/*
 * Backs a dialog that collects options for a CAD conversion: background and drawing colours, size,
 * and which layers to include. The constructor reads the layer names from the input file through
 * AsposeCADConverter.GetLayers, wraps each name as a checked LayersHelperClass, and exposes the
 * list through its default collection view. Ok and Cancel record IsAcceptProperties and close the
 * window passed to them, after which the caller reads SelectedLayers, the colours and the size.
 * Colours are stored as "#AARRGGBB" strings and parsed back on every read.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Client.Converters;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Calsavex.NIS.Client
{
    class PropertiesConverterCADViewModel : ViewModelBase
    {
        #region propreties
        private string _backgroundColor;
        private string _drawingColor;

        /// <summary>
        /// Indicate if User closed the dialog with "Ok" button
        /// </summary>
        public bool IsAcceptProperties { get; set; }
        public bool IsDefaultSize { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public ICollectionView ListLayersView { get; private set; }
        public RelayCommand SelectCommand { get; private set; }
        public RelayCommand UnselectCommand { get; private set; }
        /// <summary>
        /// The getter parses _backgroundColor with ColorConverter; if parsing fails, the exception
        /// is logged and opaque black is returned. The setter writes each channel as two uppercase
        /// hex digits, alpha first, so opaque white becomes "#FFFFFFFF".
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                try
                {
                    return (Color)ColorConverter.ConvertFromString(_backgroundColor);
                }
                catch (Exception e)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Colour convertor: ", e);
                }
                return Color.FromRgb(0, 0, 0);
            }
            set
            {
                _backgroundColor = $"#{value.A:X2}{value.R:X2}{value.G:X2}{value.B:X2}";
            }
        }
        /// <summary>
        /// Uses the same string round trip and black fallback as BackgroundColor, applied to
        /// _drawingColor.
        /// </summary>
        public Color DrawingColor
        {
            get
            {
                try
                {
                    return (Color)ColorConverter.ConvertFromString(_drawingColor);
                }
                catch (Exception e)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Colour convertor: ", e);
                }
                return Color.FromRgb(0, 0, 0);
            }
            set
            {
                _drawingColor = $"#{value.A:X2}{value.R:X2}{value.G:X2}{value.B:X2}";
            }
        }
        /// <summary>
        /// Builds a new list on every read, keeping ListLayers order and including only the checked
        /// layers; if none are checked, the list is empty.
        /// </summary>
        public List<string> SelectedLayers
        {
            get
            {
                var checkedList = ListLayers.Where(x => x.IsChecked);
                List<string> selectedLayers = new List<string>();
                foreach (LayersHelperClass item in checkedList)
                {
                    selectedLayers.Add(item.Name);
                }

                return selectedLayers;
            }
        }
        public ICommand OkCommand => _okCommand;
        public ICommand CancleCommand => _cancleCommand;
        #endregion

        private RelayCommand<ToolWindowBase> _okCommand;
        private RelayCommand<ToolWindowBase> _cancleCommand;
        private List<LayersHelperClass> ListLayers;
        public PropertiesConverterCADViewModel(string inputFile)
        {
            _okCommand = new RelayCommand<ToolWindowBase>(Accept, null);
            _cancleCommand = new RelayCommand<ToolWindowBase>(Cancle, null);
            SelectCommand = new RelayCommand(CheckAll, CanCheckAll);
            UnselectCommand = new RelayCommand(UncheckAll, CanCheckAll);
            // The defaults are an opaque white background "#FFFFFFFF" and an opaque black drawing
            // colour "#FF000000".
            _backgroundColor = $"#{255:X2}{255:X2}{255:X2}{255:X2}";
            _drawingColor = $"#{255:X2}{0:X2}{0:X2}{0:X2}";
            IsDefaultSize = true;
            // This fills ListLayers, which CanCheckAll reads, so it has to run before either
            // select command is queried.
            InitializeListLayouts(inputFile);
        }

        private void Accept(ToolWindowBase window)
        {
            IsAcceptProperties = true;
            window.DoClose();
        }
        private void Cancle(ToolWindowBase window)
        {
            IsAcceptProperties = false;
            window.DoClose();
        }
        /// <summary>
        /// Every layer found in the file starts checked.
        /// </summary>
        private void InitializeListLayouts(string inputFile)
        {
            ListLayers = new List<LayersHelperClass>();
            var layerTable = Calsavex.NIS.Client.Converters.AsposeCADConverter.GetLayers(inputFile);
            var layersNames = layerTable.GetLayersNames();
            foreach (var item in layersNames)
            {
                ListLayers.Add(new LayersHelperClass(item, true));
            }
            // The default view wraps this same list, so changes to ListLayers items show through
            // ListLayersView.
            ListLayersView = System.Windows.Data.CollectionViewSource.GetDefaultView(ListLayers);
        }
        /// <summary>
        /// Both select and unselect stay disabled when the file has no layers.
        /// </summary>
        private bool CanCheckAll(object parameter)
        {
            return ListLayers.Count > 0;
        }
        /// <summary>
        /// The flag is set through the list and again through the view, both over the same objects.
        /// Refresh is then needed because LayersHelperClass raises no change notifications, so
        /// bound checkboxes would not update on their own.
        /// </summary>
        private void CheckAll(object obj)
        {
            foreach (LayersHelperClass item in ListLayers)
            {
                item.IsChecked = true;
            }
            Check<LayersHelperClass>(ListLayersView, true);
            ListLayersView.Refresh();
        }
        private void UncheckAll(object obj)
        {
            foreach (LayersHelperClass item in ListLayers)
            {
                item.IsChecked = false;
            }
            Check<LayersHelperClass>(ListLayersView, false);
            ListLayersView.Refresh();
        }
        /// <summary>
        /// Every element of items is cast to T, and an element of any other type throws
        /// InvalidCastException.
        /// </summary>
        private static void Check<T>(System.Collections.IEnumerable items, bool value)
                    where T : LayersHelperClass
        {
            foreach (var item in items)
                ((T)item).IsChecked = value;
        }
    }
    /// <summary>
    /// Plain data holder with no change notification; views only see its edits after a collection
    /// view Refresh.
    /// </summary>
    class LayersHelperClass
    {
        internal LayersHelperClass(string name, bool isChecked)
        {
            Name = name;
            IsChecked = isChecked;
        }
        public string Name { get; set; }
        public bool IsChecked { get; set; }
    }
}
