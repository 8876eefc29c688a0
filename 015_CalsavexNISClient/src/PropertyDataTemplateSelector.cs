/*
 * Picks the WPF data template for one property item of a property editor, judging by the item's
 * runtime subclass, the type of its Value and its PropertyName. SelectTemplate runs the checks in
 * a fixed order and returns the first match, so an early value-type or name check hides every
 * subclass check below it. Templates come from the settable properties, and one left unset yields
 * null for the items routed to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
	public class PropertyDataTemplateSelector : DataTemplateSelector
	{
        #region Внутренние элементы управления

        /// <summary>
        /// Each property holds one template; several item kinds share ComboUniqueDataTemplate or
        /// ComboDataTemplate.
        /// </summary>
        public DataTemplate NumericDataTemplate { get; set; }

        public DataTemplate BooleanDataTemplate { get; set; }

        public DataTemplate EnumDataTemplate { get; set; }        

        public DataTemplate SingleBitmapDataTemplate { get; set; }

        public DataTemplate ColorDataTemplate { get; set; }

        public DataTemplate AppearanceDataTemplate { get; set; }

        public DataTemplate ComboDataTemplate { get; set; }

        public DataTemplate StringDataTemplate { get; set; }

        public DataTemplate FontDataTemplate { get; set; }

        public DataTemplate RestartDataTemplate { get; set; }

        public DataTemplate ForButtonsDataTemplate { get; set; }

        public DataTemplate FieldDataTemplate { get; set; }

        public DataTemplate OrderSettingsTemplate { get; set; }

        public DataTemplate ComboUniqueDataTemplate { get; set; }

        public DataTemplate RepositionDataTemplate { get; set; }

        public DataTemplate RangeDataTemplate { get; set; }

        public DataTemplate ChangeTypeDataTemplate { get; set; }

        #endregion

        /// <summary>
        /// The item must be a UserProperty or a subclass of it: any other non-null object throws
        /// InvalidCastException at the first cast, and null throws NullReferenceException.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // AppearanceDataTemplate ПЕРВЫМИ
            if (item is UserPropertyWithImages) return AppearanceDataTemplate;
            // These subclasses are decided before Value is looked at, so a bool, enum or string
            // value cannot divert them.
            if (item is UserPropertyWithVirtualZoneCompositions) return ComboUniqueDataTemplate;

            if (item is UserPropertyWithPanelId) return ComboUniqueDataTemplate;
                          
            if (item is UserPropertyWithAspectRatio) return ComboDataTemplate;
            // ComboDataTemplate ВТОРЫМИ
            
            // основные по типу
            if (((UserProperty)item).Value is bool) return BooleanDataTemplate;
            // Matches any boxed enum type, so enum-valued items never reach the subclass checks
            // below.
            if (((UserProperty)item).Value is Enum) return EnumDataTemplate;
            if ((item as UserProperty).Value is string) return StringDataTemplate;            

            // основные по имени
            if ((item as UserProperty).PropertyName == "BitmapId") return SingleBitmapDataTemplate;
            // The match ignores case and finds COLOR anywhere in the name: "BackColor" becomes
            // "BACKCOLOR", which contains it, so the item gets ColorDataTemplate.
            if ((item as UserProperty).PropertyName.ToUpper().IndexOf("COLOR") > -1) return ColorDataTemplate;

            // остальные по типу
            if (item is UserPropertyWithAppObject) return ComboUniqueDataTemplate;
            if (item is UserPropertyWithVideoView) return ComboUniqueDataTemplate;
            if (item is UserPropertyWithAlignment) return ComboDataTemplate;
            if (item is UserPropertyWithActionTrigger) return ComboUniqueDataTemplate;
            if (item is UserPropertyWithTrigger) return ComboUniqueDataTemplate;            
            if (item is UserPropertyWithFields) return FieldDataTemplate;
            if (item is UserPropertyWithVideo) return ComboUniqueDataTemplate;            
            if (item is UserPropertyWithNumeric) return NumericDataTemplate;
            if (item is UserPropertyWithFont) return FontDataTemplate;
            if (item is UserPopertyWithOrderSettings) return OrderSettingsTemplate;
            if (item is UserPropertyWithRestart) return RestartDataTemplate;
            if (item is UserPropertyWithButtonsForAlignment) return ForButtonsDataTemplate;            
            // Only items whose Value is not a bool get here, because bool values were caught by
            // the Value check earlier.
            if (item is UserPropertyWithBoolean) return BooleanDataTemplate;
            if (item is UserPropertyWithReposition) return RepositionDataTemplate;
            if (item is UserPropertyWithRange) return RangeDataTemplate;
            if (item is UserPropertyWithChangeType) return ChangeTypeDataTemplate;
            if (item is UserPropertyWithVariable) return ComboUniqueDataTemplate;
            
            // Строковый тип должен идти последним
            return StringDataTemplate;

        }
    }    
}
