/*
 * Named, bindable template that holds one slidable bar for each screen edge. The constructor that
 * takes a name assigns a fresh id from Kernel and creates all four bars. The parameterless
 * constructor leaves name, id and bars at their defaults. Only Name raises change notification.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.SlidableBars;
using System;

namespace Calsavex.NIS.Common
{
    [Serializable()]
    public class SlidableBarTemplate : BindableBase, IElement
    {
        private string _name;
        private long _id;

        public long Id { 
            get
            {
                return _id;
            } 
            set 
            {
                _id = value;
            } 
        }
        public string Name 
        { 
            get
            {
                return _name;
            }
            set
            {
                // SetProperty notifies bindings of name changes; Id and the four bars are assigned
                // without notification.
                SetProperty(ref _name, value);
            } 
        }

        private LeftSlidableBar _leftSlidableBar;
        public LeftSlidableBar LeftSlidableBar 
        { 
            get
            {
                return _leftSlidableBar;
            } 
            set
            {
                _leftSlidableBar = value;
            } 
        }

        private TopSlidableBar _topSlidableBar;
        public TopSlidableBar TopSlidableBar
        { 
            get
            {
                return _topSlidableBar;
            } 
            set
            {
                _topSlidableBar = value;
            } 
        }

        private RightSlidableBar _rightSlidableBar;
        public RightSlidableBar RightSlidableBar
        { 
            get
            {
                return _rightSlidableBar;
            } 
            set
            {
                _rightSlidableBar = value;
            } 
        }

        private BottomSlidableBar _bottomSlidableBar;
        public BottomSlidableBar BottomSlidableBar
        { 
            get
            {
                return _bottomSlidableBar;
            } 
            set
            {
                _bottomSlidableBar = value;
            } 
        }

        public SlidableBarTemplate(string name)
        {
            _name = name;
            // Each named template draws a new id from Kernel; the parameterless constructor leaves
            // Id at 0 until it is set.
            _id = Kernel.GetNewId();

            _leftSlidableBar = new LeftSlidableBar();
            _rightSlidableBar = new RightSlidableBar();
            _topSlidableBar = new TopSlidableBar();
            _bottomSlidableBar = new BottomSlidableBar();

        }
        /// <summary>
        /// All four bars stay null here, so they must be assigned before their contents are read.
        /// </summary>
        public SlidableBarTemplate()
        {
        }

        public override string ToString()
        {
            // Lists show the template by its name; a null Name yields null.
            return this.Name;
        }
    }
}
