using System;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// An application object as a node of the object tree: its check box, the count of panel
    /// elements placed for it and its connection state.
    /// </summary>
    public class AppObjectNode : AppObjectAdapter
    {
        private bool _isThreeState;
        private bool _hasCheckBox;
        private bool _hasCheckUncheckAll;
        private bool _isPermanentDisconnect;
        private int _count;

        /// <summary>
        /// With a type given, only objects of that type get a check box.
        /// </summary>
        public AppObjectNode(AppObject appObject, bool showCheckBox, Type type) : base(appObject)
        {
            _hasCheckBox = showCheckBox && (type == null || type.IsInstanceOfType(appObject));
            IsChecked = false;
        }

        public AppObject AppObject => DeviceElement;

        /// <summary>
        /// The object's name, followed by the number of its elements once that is above zero.
        /// </summary>
        public new string Name => _count > 0 ? $"{AppObject.Name} ({_count})" : AppObject.Name;

        public bool IsThreeState
        {
            get => _isThreeState;
            set => SetProperty(ref _isThreeState, value, nameof(IsThreeState));
        }

        public bool HasCheckBox
        {
            get => _hasCheckBox;
            set => SetProperty(ref _hasCheckBox, value, nameof(HasCheckBox));
        }

        public bool HasCheckUncheckAll
        {
            get => _hasCheckUncheckAll;
            set => SetProperty(ref _hasCheckUncheckAll, value, nameof(HasCheckUncheckAll));
        }

        public bool IsConnected => AppObject.IsConnected;

        public bool IsPermanentDisconnect
        {
            get => _isPermanentDisconnect;
            set => SetProperty(ref _isPermanentDisconnect, value, nameof(IsPermanentDisconnect));
        }

        public void AddCountToName(int count)
        {
            _count = count;
            OnPropertyChanged(nameof(Name));
        }

        /// <summary>
        /// Tells the view that the object's states have changed.
        /// </summary>
        public void RefreshStates()
        {
            OnPropertyChanged(nameof(IsConnected));
        }

        /// <summary>
        /// A system that the operator has disconnected for good (its ifPermanentConnection flag).
        /// </summary>
        public bool checkPermanentDisconnect()
        {
            return AppObject is CommonSystem system && system.ifPermanentConnection;
        }
    }

    /// <summary>
    /// Makes the tree nodes of the object tree builder.
    /// </summary>
    public class AppObjectNodeFactory : IDeviceElementBrokerFactory<AppObjectNode>
    {
        private readonly bool _showCheckBoxes;
        private readonly Type _type;

        public AppObjectNodeFactory(bool showCheckBoxes, Type type)
        {
            _showCheckBoxes = showCheckBoxes;
            _type = type;
        }

        public AppObjectNode CreateBrokerInstance(AppObject deviceElement)
        {
            return new AppObjectNode(deviceElement, _showCheckBoxes, _type);
        }
    }
}
