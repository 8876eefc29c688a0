/*
 * Builds a day of schedule slots at two resolutions: 96 quarter-hour slots, and 1440 one-minute
 * slots for the zoomed view. Each resolution has a normal list and a special list. The constructor
 * fills all four lists once, and afterwards only the items' selection changes. SelectAllNormals
 * and SelectAllSpecial keep both resolutions of a list in step. IsZoom raises change notification
 * so a bound view can switch between the resolutions.
 */
using Seldelor.Utilities.Bindable;
using System.Collections.Generic;

namespace Calsavex.NIS.Client
{
    public class RowScheduleViewModel : BindableBase
    {
        public const int MinutesInDay = 24 * 60;
        public const int QuartersInDay = 24 * 4;
        private bool isZoom;
        public RowScheduleViewModel()
        {
            ListNormal = new List<ItemDescription>();
            ListSpecial = new List<ItemDescription>();
            ListNormalZoom = new List<ItemDescription>();
            ListSpecialZoom = new List<ItemDescription>();
            FillItemsDescription(QuartersInDay, ListNormal, ListSpecial);
            FillItemsDescription(MinutesInDay, ListNormalZoom, ListSpecialZoom);
        }


        public bool IsZoom
        {
            get => isZoom;
            set => SetProperty(ref isZoom, value, "IsZoom");
        }

        public List<ItemDescription> ListNormal { get; private set; }
        public List<ItemDescription> ListSpecial { get; private set; }

        public List<ItemDescription> ListNormalZoom { get; private set; }
        public List<ItemDescription> ListSpecialZoom { get; private set; }

        /// <summary>
        /// Sets the flag on the quarter list and the minute list together, so toggling zoom shows
        /// the same all-selected or all-cleared state.
        /// </summary>
        public void SelectAllNormals(bool select)
        {
            SelectAll(ListNormal, select);
            SelectAll(ListNormalZoom, select);
        }
        public void SelectAllSpecial(bool select)
        {
            SelectAll(ListSpecial, select);
            SelectAll(ListSpecialZoom, select);
        }

        private void SelectAll(List<ItemDescription> list, bool select)
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].IsSelected = select;
            }
        }

        /// <summary>
        /// Appends len items indexed 0 to len-1. The label format depends on len matching one of
        /// the two constants; any other len leaves TextTime unset.
        /// </summary>
        private void FillItemsDescription(int len, List<ItemDescription> normalList, List<ItemDescription> specialList)
        {
            for (int i = 0; i < len; i++)
            {
                var iDescription = new ItemDescription(i);
                if (len == MinutesInDay)
                {
                    var h = i / 60;
                    var m = i % 60;
                    iDescription.TextTime = (h).ToString() + "h " + (m).ToString()+"min";
                }
                else if (len == QuartersInDay)
                {
                    var h = i / 4;
                    // Quarter index 37 gives h = 9 and m = 1 * 15, so the label is "9h 15min";
                    // minute index 75 gives "1h 15min".
                    var m = i % 4 * 15;
                    iDescription.TextTime = (h).ToString() + "h " + (m).ToString() + "min";
                }
                normalList.Add(iDescription);
                specialList.Add(iDescription.Clone());
            }
        }
    }
}
