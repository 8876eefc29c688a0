/*
 * Shows permission device adapters through a filterable collection view, with a name search and a
 * Kantech card section whose visibility follows the check state of server items. Assigning
 * PermissionDeviceAdapters subscribes to each item, refreshes the Kantech flags from Kantech or
 * Saik server items, and rebuilds the default view with the name filter. Any property change on a
 * device adapter or a card settings adapter calls UpdateSource on the matching binding, so edits
 * to single items reach the bound source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Collections;
using Calsavex.NIS.Common.ClientSide;
using Utilities.ExtensionMethods;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.Controls
{
    public partial class PermissionDevicesControl : UserControl
    {
        /// <summary>
        /// Registered under the name PermissionDeviceAdapters; its change callback does the item
        /// subscriptions and the view setup.
        /// </summary>
        public static readonly DependencyProperty DevicesAdaptersProperty = DependencyProperty.Register(
            "PermissionDeviceAdapters", typeof(List<PermissionDeviceAdapter>), typeof(PermissionDevicesControl),
            new PropertyMetadata(OnPermissionDeviceAdaptersPropertyChanged));

        public static readonly DependencyProperty DeviceAdapterCollectionViewProperty = DependencyProperty.Register(
            "DeviceAdapterCollectionView", typeof(ICollectionView), typeof(PermissionDevicesControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty IsKantechCardsVisibleProperty = DependencyProperty.Register(
            "IsKantechCardsVisible", typeof(bool), typeof(PermissionDevicesControl),
            new PropertyMetadata(false));

        public static readonly DependencyProperty IsKantechConnectedProperty = DependencyProperty.Register(
            "IsKantechConnected", typeof(bool), typeof(PermissionDevicesControl),
            new PropertyMetadata(false));

        public static readonly DependencyProperty CardSettingsAdaptersProperty = DependencyProperty.Register(
            "CardSettingsAdapters", typeof(List<CardSettingsAdapter>), typeof(PermissionDevicesControl),
            new PropertyMetadata(OnCardSettingsAdaptersPropertyChanged));

        private bool matchCase;

        /// <summary>
        /// Empty until the first search, so FilterDevices lets every item through.
        /// </summary>
        private string searchedText = string.Empty;

        public PermissionDevicesControl()
        {
            InitializeComponent();
            DataContext = this;

            SearchRequestCmd = new RelayCommand<SearchEventArgs>(SearchRequest);

            // The message is built once, from the translated isNotConnected entry with Kantech in
            // front.
            kantechNotConnectedTextBlock.Text = $"Kantech {Translation.dictionary.Instance["isNotConnected"]}.";
        }


        public RelayCommand<SearchEventArgs> SearchRequestCmd { get; private set; }


        private void SearchRequest(SearchEventArgs searchArgs)
        {
            matchCase = searchArgs.MatchCase;
            searchedText = searchArgs.Text;

            // The null-conditional covers searches made before any adapter list has produced a
            // view.
            DeviceAdapterCollectionView?.Refresh();
        }

        public List<PermissionDeviceAdapter> PermissionDeviceAdapters
        {
            get => (List<PermissionDeviceAdapter>) GetValue(DevicesAdaptersProperty);
            set => SetValue(DevicesAdaptersProperty, value);
        }

        public ICollectionView DeviceAdapterCollectionView
        {
            get => (ICollectionView) GetValue(DeviceAdapterCollectionViewProperty);
            set => SetValue(DeviceAdapterCollectionViewProperty, value);
        }

        public bool IsKantechCardsVisible
        {
            get => (bool) GetValue(IsKantechCardsVisibleProperty);
            set => SetValue(IsKantechCardsVisibleProperty, value);
        }

        public bool IsKantechConnected
        {
            get => (bool) GetValue(IsKantechConnectedProperty);
            set => SetValue(IsKantechConnectedProperty, value);
        }

        public List<CardSettingsAdapter> CardSettingsAdapters
        {
            get => (List<CardSettingsAdapter>) GetValue(CardSettingsAdaptersProperty);
            set => SetValue(CardSettingsAdaptersProperty, value);
        }

        private static void OnPermissionDeviceAdaptersPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var control = d as PermissionDevicesControl;

            // Both steps read the newly assigned list; a null list gives no subscriptions.
            control.ObservePermissionDeviceAdapterItemPropertyChange();
            control.RefreshDeviceAdapterCollectionView();
        }

        private void ObservePermissionDeviceAdapterItemPropertyChange()
        {
            foreach (var adap in PermissionDeviceAdapters ?? new List<PermissionDeviceAdapter>())
            {
                adap.PropertyChanged += PermissionDeviceAdapters_CollectionItemPropertyHasChanged;

                // Server items get a second handler, so any of their property changes, not only
                // IsChecked, runs RefreshKantechProperties again. With several server items, the
                // last one in the list decides the flags during this loop.
                if (adap.IsKantechServer || adap.IsSaikServer)
                {
                    RefreshKantechProperties(adap);
                    adap.PropertyChanged += KantechServerItem_PropertyChanged;
                }
            }
        }

        private void RefreshKantechProperties(PermissionDeviceAdapter kantechServerItem)
        {
            // When the item is unchecked, only IsKantechCardsVisible is cleared;
            // IsKantechConnected keeps its previous value.
            IsKantechCardsVisible = kantechServerItem.IsChecked;

            if (IsKantechCardsVisible)
            {
                var kantechServer = ClientSide.Instance.GetCurrentAppObject(kantechServerItem.Id);
                // No app object for the item's Id counts as not connected.
                IsKantechConnected = kantechServer != null && kantechServer.IsConnected;
            }
        }

        private void KantechServerItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshKantechProperties(sender as PermissionDeviceAdapter);
        }

        private void RefreshDeviceAdapterCollectionView()
        {
            DeviceAdapterCollectionView =
                CollectionViewSource.GetDefaultView(PermissionDeviceAdapters);
            // Skips the filter when no view is returned, such as when the adapter list is null.
            if (DeviceAdapterCollectionView != null)
                DeviceAdapterCollectionView.Filter = FilterDevices;
        }

        private void PermissionDeviceAdapters_CollectionItemPropertyHasChanged(object sender, EventArgs e)
        {
            this.GetBindingExpression(DevicesAdaptersProperty).UpdateSource();
        }

        private bool FilterDevices(object item)
        {
            var text = searchedText;

            if (string.IsNullOrEmpty(text))
                return true;

            // The item is cast directly, so the view must hold only PermissionDeviceAdapter
            // objects.
            return ((PermissionDeviceAdapter) item).Name.StringContains(text, matchCase);
        }

        private static void OnCardSettingsAdaptersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PermissionDevicesControl).ObserveCardSettingsAdapterItemPropertyChange();
        }

        private void ObserveCardSettingsAdapterItemPropertyChange()
        {
            foreach (var adap in CardSettingsAdapters ?? new List<CardSettingsAdapter>())
                adap.PropertyChanged += CardSettingsAdapters_CollectionItemPropertyHasChanged;
        }

        private void CardSettingsAdapters_CollectionItemPropertyHasChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on a card settings adapter, not a specific one, pushes the whole
            // list back to its source.
            this.GetBindingExpression(CardSettingsAdaptersProperty).UpdateSource();
        }
    }
}
