/*
 * Base for content placed in a slidable bar, holding the WPF element and the edge it belongs to.
 * Subclasses create their control in Init and expose it through CustomControl; the base creates
 * nothing and returns null. XmlInclude lets XML serialization of this base type carry the clock
 * and log subclasses.
 */
using Calsavex.NIS.Common.Entities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlInclude(typeof(NLogControlSlidableElement))]
    [XmlInclude(typeof(ClockSlidableElement))]
    public class SlidableElement : ISlidableElement
    {
        /// <summary>
        /// Keeps the UI element out of binary serialization.
        /// </summary>
        [NonSerialized]
        private FrameworkElement frameworkElement;

        [XmlIgnore]
        public FrameworkElement UIElement
        {
            get
            {
                return frameworkElement;
            }
            set
            {
                frameworkElement = value;
            }
        }

        /// <summary>
        /// XmlSerializer writes only public members, so it does not store this internal Position.
        /// </summary>
        internal SlidableElementPosition Position { get; private set; }

        public enum SlidableElementPosition
        {
            Left = 0,
            Top,
            Right,
            Bottom
        }

        #region
        public SlidableElement() : base()
        {
        }
        #endregion

        public SlidableElement(SlidableElementPosition position) : base()
        {
            Position = position;
        }
        
        public virtual UserControl CustomControl
        {
            get
            {
                return null;
            }
        }

        public virtual void Init()
        {
            
        }
    }      
}
