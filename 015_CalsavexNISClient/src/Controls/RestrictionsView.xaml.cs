/*
 * Keeps a RestrictionProperties collection in step with two bound lists, VisualElements and
 * Restrictions, and writes edits made in that collection back to Restrictions. A VisualElements
 * change actualises the collection with the current restrictions. An outside Restrictions change
 * rebuilds it. An item change in the collection replaces Restrictions with the actual restrictions
 * it computes. A flag stops that write-back from rebuilding the collection it came from.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Calsavex.NIS.Common;
using Utilities.StaticClasses;
using DorsaTor.Essential;
using System.Collections.Generic;

namespace Calsavex.NIS.Client.Controls
{
    public partial class RestrictionsView : UserControl
    {
        public static readonly DependencyProperty VisualElementsProperty =
            DependencyProperty.Register(
                "VisualElements",
                typeof(List<VisualElement>),
                typeof(RestrictionsView),
                new PropertyMetadata(OnVisualElementsPropertyChanged));

        public static readonly DependencyProperty RestrictionsProperty =
            DependencyProperty.Register(
                "Restrictions",
                typeof(List<Restriction>),
                typeof(RestrictionsView),
                new PropertyMetadata(new PropertyChangedCallback(OnRestrictionsPropertyChanged)));

        /// <summary>
        /// The default is null; the constructor sets the instance that the callbacks use.
        /// </summary>
        public static readonly DependencyProperty RestrictionPropertiesProperty =
            DependencyProperty.Register(
                "RestrictionProperties",
                typeof(RestrictionProperties),
                typeof(RestrictionsView),
                new PropertyMetadata(null));
        
        private static void OnVisualElementsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RestrictionsView).VisualElementsHasChanged();
        }

        private void VisualElementsHasChanged()
        {
            RestrictionProperties.ActualiseCollection(VisualElements, Restrictions);
        }

        /// <summary>
        /// True only while SetActualRestrictions assigns Restrictions, because the change callback
        /// runs inside that assignment.
        /// </summary>
        Boolean isSettingActualRestrictions = false;
        private void SetActualRestrictions()
        {
            isSettingActualRestrictions = true;
            Restrictions = RestrictionProperties.ObtainActualRestrictions();
            isSettingActualRestrictions = false;
        }

        private static void OnRestrictionsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RestrictionsView).RestrictionsHasChanged();
        }

        private void RestrictionsHasChanged()
        {
            // Skips the rebuild before the control is loaded and during the view's own write-back,
            // which would otherwise rebuild the collection from the list it just produced.
            if (SelectedGroupHasChanged)
                RestrictionProperties.RenewCollection(GenericStatic.EnsureList(VisualElements), Restrictions);
        }

        private Boolean SelectedGroupHasChanged
        {
            get { return IsLoaded && !isSettingActualRestrictions; }
        }

        public List<VisualElement> VisualElements
        {
            get { return (List<VisualElement>)GetValue(VisualElementsProperty); }
            set { SetValue(VisualElementsProperty, value); }
        }

        public List<Restriction> Restrictions
        {
            get { return (List<Restriction>)GetValue(RestrictionsProperty); }
            set { SetValue(RestrictionsProperty, value); }
        }

        public RestrictionProperties RestrictionProperties
        {
            get { return (RestrictionProperties)GetValue(RestrictionPropertiesProperty); }
            set { SetValue(RestrictionPropertiesProperty, value); }
        }

        public RestrictionsView()
        {
            InitializeComponent();
            // Created here because both change callbacks call into it directly.
            RestrictionProperties = new RestrictionProperties();
            // Any item edit pushes the actual restrictions back into the bound Restrictions list.
            RestrictionProperties.CollectionItemHasChanged += (s, e) => SetActualRestrictions();
            // The control is its own DataContext, so the XAML binds to these properties.
            DataContext = this;
        }
    }
}
