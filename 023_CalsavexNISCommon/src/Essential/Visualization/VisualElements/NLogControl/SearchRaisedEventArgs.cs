/*
 * Event data that carries the SearchingType given to the constructor.
 */
using System;

namespace Calsavex.NIS.Common.Essential.Visualization.VisualElements.NLogControl
{
    public class SearchRaisedEventArgs : EventArgs
    {


        public SearchRaisedEventArgs(SearchingType type)
        {
            Type = type;
        }


        public SearchingType Type
        {
            get;
            set;
        }
    }
}
