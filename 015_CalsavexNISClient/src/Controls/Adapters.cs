/*
 * Wraps application objects, cards and devices in checkable adapters for list controls, and adds a
 * list view that publishes its selection. The restriction adapter uses its restriction item's
 * Value as its IsChecked, and its factory pairs each object with the item whose Item equals the
 * object's Id. The alarm factory checks every object whose Id is not in its excluded list.
 * ListViewWithSelectedElements copies SelectedItems into a bindable SelectedElements property, and
 * two subclasses fix its element type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Controls
{
	class AppObjectRestrictionPropertyAdapter : Common.AppObjectAdapter
	{
		RestrictionPropertyListItem _restrictionProperty;

		internal AppObjectRestrictionPropertyAdapter(RestrictionPropertyListItem restrictionProperty, Common.AppObject appObject)
			: base(appObject)
		{
			_restrictionProperty = restrictionProperty;
			if (_restrictionProperty != null)
				_restrictionProperty.PropertyChanged += _restrictionProperty_PropertyChanged;
		}

		/// <summary>
		/// Any property change on the item, whatever its name, is passed on as an IsChecked change,
		/// so bound check boxes refresh.
		/// </summary>
		void _restrictionProperty_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			OnPropertyChanged("IsChecked");
		}

		public override bool? IsChecked
		{
			get
			{
				// Null when no restriction item matched the object, which leaves the check state
				// undetermined.
				return _restrictionProperty != null ? _restrictionProperty.Value : null;
			}
			set
			{
				if (_restrictionProperty != null)
					_restrictionProperty.Value = value;
			}
		}

		public override void AddChild(global::Calsavex.NIS.Common.AppObject child)
		{
			// Only marks that children exist; the child itself is not kept.
			HasChildren = true;
		}
	}

	class AppObjectRestrictionPropertyAdapterFactory : Common.IDeviceElementBrokerFactory<AppObjectRestrictionPropertyAdapter>
	{
		List<RestrictionPropertyListItemWithAppObject> _restrictionPropertiesList;

		internal AppObjectRestrictionPropertyAdapterFactory(List<RestrictionPropertyListItem> restrictionPropertiesList)
		{
			if (restrictionPropertiesList == null)
			{
				restrictionPropertiesList = new List<RestrictionPropertyListItem>();
			}

			// Every item must be a RestrictionPropertyListItemWithAppObject, or Cast throws
			// InvalidCastException when ToList enumerates it.
			_restrictionPropertiesList = restrictionPropertiesList.Cast<RestrictionPropertyListItemWithAppObject>().ToList();
		}

		public AppObjectRestrictionPropertyAdapter CreateBrokerInstance(Common.AppObject deviceElement)
		{
			// With no match, FirstOrDefault gives null and the adapter reads null; with duplicate
			// Items, the first one wins.
			return new AppObjectRestrictionPropertyAdapter(_restrictionPropertiesList.FirstOrDefault(x => x.Item == deviceElement.Id), deviceElement);
		}
	}

	class AlarmExcludedAppObjectAdapterFactory : Common.IDeviceElementBrokerFactory<Common.AppObjectAdapter>
	{
		List<long> _excludedIds;

		internal AlarmExcludedAppObjectAdapterFactory(List<long> excludedIds)
		{
			_excludedIds = excludedIds;
		}

		public Common.AppObjectAdapter CreateBrokerInstance(Common.AppObject deviceElement)
		{
			// For example, with excluded ids 3 and 7, object 7 is unchecked and object 5 is
			// checked.
			return new Common.AppObjectAdapter(deviceElement) { IsChecked = !_excludedIds.Exists(x => x == deviceElement.Id) };
		}
	}

	public class ListViewWithSelectedElements<T> : ListView
	{
		public static readonly DependencyProperty SelectedElementsProperty = DependencyProperty.Register("SelectedElements", typeof(List<T>), typeof(ListViewWithSelectedElements<T>), new PropertyMetadata(null));

		public ListViewWithSelectedElements()
		{
			SelectionChanged += ListViewWithSelectedElements_SelectionChanged;
		}

		void ListViewWithSelectedElements_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// A new list is built on every selection change, so the property always receives a
			// fresh value. Items that are not T make Cast throw.
			SelectedElements = SelectedItems.Cast<T>().ToList();
		}

		public List<T> SelectedElements
		{
			get
			{
				return (List<T>)GetValue(SelectedElementsProperty);
			}
			set
			{
				SetValue(SelectedElementsProperty, value);
			}
		}
	}

	public class PanelsListView : ListViewWithSelectedElements<Common.Panel>
	{

	}

	public class VisualElementsListView : ListViewWithSelectedElements<Common.VisualElement>
	{

	}

	public class PermissionDeviceAdapter : Seldelor.Utilities.Bindable.CheckableAdapter<Common.AppObject>
	{
		bool isKantech;
		bool isSaik;

		public PermissionDeviceAdapter(Common.AppObject device, bool isChecked) : base(device, isChecked, true)
		{
			// Both flags are set once, from the device's runtime type when the adapter is built.
			isKantech = device is global::Calsavex.NIS.Common.KantechServer || device is global::Calsavex.NIS.Common.KantechRestServer;
			isSaik = device is global::Calsavex.NIS.Common.Saik.SaikServer;
		}

		public long Id
		{
			get
			{
				return Element.Id;
			}
		}

		public bool IsKantechServer
		{
			get
			{
				return isKantech;
			}
		}

		public bool IsSaikServer
		{
			get
			{
				return isSaik;
			}
		}
	}

	public class CardSettingsAdapter : Seldelor.Utilities.Bindable.CheckableAdapter<Common.CardSettings>
	{
		public CardSettingsAdapter(Common.CardSettings cardSettings, bool isChecked) : base(cardSettings, isChecked, true) { }

		public string SNb
		{
			get
			{
				return this.Element.sNb;
			}
		}
	}
}
