/*
 * Marks a navigation point as a serializable visual element backed by a NavigationPointControl,
 * which Init creates on first call before base initialization. Its image is visible only while
 * editing: SetEditMode sets opacity to 1 and DetachEdit sets it to 0.
 */
using System;
using Calsavex.NIS.Common.ClientSide;
using System.Windows;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class NavigationPointElement : VisualElement, IOpacityHidden, IChangeTypeHidden, IWidthHidden, IHeightHidden, IAngleHidden
    {
        public double XOffset { get; set; }
        public double YOffset { get; set; }

        private string name;

        public NavigationPointElement()
        {
        }

        public NavigationPointElement(bool generateId) : base(generateId)
        {
            // The base constructor runs first, so Id is available to build the default name from
            // the translated label.
            name = $"{Translation.dictionary.Instance["NavigationPoint"]} {Id}";
        }

        [System.Xml.Serialization.XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public NavigationPointControl MyControl => WPFElement as NavigationPointControl;

        public override void Init(VisualElementInitParameters initParameters)
        {
            // An existing control is kept, so a repeated Init reuses the same WPF element.
            if (WPFElement == null)
                WPFElement = new NavigationPointControl();

            base.Init(initParameters);
        }

        internal override void SetEditMode()
        {
            base.SetEditMode();

            MyControl.Image.Opacity = 1;
        }

        internal override void DetachEdit()
        {
            base.DetachEdit();

            MyControl.Image.Opacity = 0;
        }

        [UserPropertyDescription("Name")]
        public string Name
        {
            get { return name; }
            set
            {
                // Null or empty input leaves the current name unchanged.
                if (!string.IsNullOrEmpty(value))
                    name = value;
            }
        }

        public override string ToString()
        {
            return name;
        }
        protected override void SetDefaultScale()
        {
            // The height scale is 20 divided by Visualization.DEFAULT_HEIGHT, and a ratio of 1
            // makes the width equal the height.
            originalScaleY = 20 / Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 1;
        }

    }
}
