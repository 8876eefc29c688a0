/*
 * Slidable element that hosts a clock control: Init creates the control and stores it in
 * UIElement, and CustomControl returns it as a UserControl, which is null until Init has run.
 */
using System;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ClockSlidableElement : SlidableElement
    {
        /// <summary>
        /// Both serializers skip this property because it only reflects the live UI element.
        /// </summary>
        [XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public override UserControl CustomControl
        {
            get
            {
                return UIElement as UserControlClock;
            }
        }

        #region
        public ClockSlidableElement() : base()
        {
            
        }
        #endregion

        public ClockSlidableElement(SlidableElementPosition position): base(position)
        {
            
        }
           

        public override void Init()
        {
            UIElement = new UserControlClock();
        }
    }
}
