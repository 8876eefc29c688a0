using System;
using System.Windows;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Common.SlidableBars
{
    /// <summary>
    /// One side bar of a panel window layout: whether it is shown, its size across the window and
    /// whether it is docked.
    /// </summary>
    [Serializable]
    public abstract class SlidableBar : BindableBase
    {
        private Visibility visibility = Visibility.Collapsed;
        private long height;
        private SlidableBarsDockStatus dockStatus = SlidableBarsDockStatus.Docked;

        protected SlidableBar()
        {
        }

        protected SlidableBar(Visibility visibility, long height)
        {
            this.visibility = visibility;
            this.height = height;
        }

        public Visibility Visibility
        {
            get { return visibility; }
            set { SetProperty(ref visibility, value); }
        }

        public long Height
        {
            get { return height; }
            set { SetProperty(ref height, value); }
        }

        public SlidableBarsDockStatus DockStatus
        {
            get { return dockStatus; }
            set { SetProperty(ref dockStatus, value); }
        }
    }

    [Serializable]
    public class LeftSlidableBar : SlidableBar
    {
        public LeftSlidableBar() { }
        public LeftSlidableBar(Visibility visibility, long height) : base(visibility, height) { }
    }

    [Serializable]
    public class TopSlidableBar : SlidableBar
    {
        public TopSlidableBar() { }
        public TopSlidableBar(Visibility visibility, long height) : base(visibility, height) { }
    }

    [Serializable]
    public class RightSlidableBar : SlidableBar
    {
        public RightSlidableBar() { }
        public RightSlidableBar(Visibility visibility, long height) : base(visibility, height) { }
    }

    [Serializable]
    public class BottomSlidableBar : SlidableBar
    {
        public BottomSlidableBar() { }
        public BottomSlidableBar(Visibility visibility, long height) : base(visibility, height) { }
    }
}
