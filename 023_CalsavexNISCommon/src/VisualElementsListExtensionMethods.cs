/*
 * Extension helpers for lists of visual elements on a shown panel. They cover batch selection and
 * highlighting limited to elements passing the visibility filter, ordered comparison, the bounding
 * box for a pending move, canvas size and id assignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Common
{
    public static class VisualElementsListExtensionMethods
    {
        internal static void RefreshRelativePositionAndSizeParameters(this List<VisualElement> visualElements)
        {
            foreach (var visualElement in visualElements)
            {
                visualElement.RefreshRelativePositionAndSizeParameters();
            }
        }

        /// <summary>
        /// Lists match only if their counts are equal and each pair at the same index compares as
        /// zero. The same elements in another order therefore differ, and two empty lists match.
        /// </summary>
        internal static bool AreTheSame(this List<VisualElement> visualElements, List<VisualElement> listToCompare)
        {
            if (listToCompare.Count == visualElements.Count)
            {
                for (int i = 0; i < visualElements.Count(); i++)
                {
                    if (visualElements[i].CompareTo(listToCompare[i]) != 0)
                        return false;
                }
            }
            else
                return false;

            return true;
        }

        internal static void SelectAll(this List<VisualElement> visualElements)
        {
            visualElements.OnlyFiltered()
            .ForEach(vE => vE.Select());
        }

        /// <summary>
        /// Elements that were selected are picked first; SelectAll then keeps only those that also
        /// pass the visibility filter.
        /// </summary>
        internal static void SelectIfWereSelected(this List<VisualElement> visualElements)
        {
            SelectAll(visualElements
                .Where(ve => ve.WereSelected)
                .ToList());
        }

        internal static void UnselectAll(this List<VisualElement> visualElements)
        {
            visualElements.OnlyFiltered()
            .ForEach(vE => vE.UnSelect());
        }

        internal static void UnhighlightAll(this List<VisualElement> visualElements)
        {
            visualElements.OnlyFiltered()
            .ForEach(vE => vE.UnHighlight());
        }

        /// <summary>
        /// Union of the elements' actual boundaries, shifted by the move offset. For example, boxes
        /// at (10,20) size 30x40 and at (50,5) size 10x10 give left 10, top 5, right 60, bottom 60;
        /// an offset of (5,-5) then yields a rect at (15,0) of size 50x55. An empty list makes Min
        /// throw.
        /// </summary>
        internal static Rect GetBoundsAfterMoveOffset(this List<VisualElement> visualElements, Vector moveOffset)
        {
            // Deferred query, so ActualBoundaries is read again for each of the four Min and Max
            // passes.
            var aBBoxList = visualElements.Select(x => x.ActualBoundaries);

            var leftX = aBBoxList.Min(x => x.Left);
            var topY = aBBoxList.Min(x => x.Top);
            Point topLeft = new Point(leftX, topY);

            var rightX = aBBoxList.Max(x => x.Left + x.Width);
            var bottomY = aBBoxList.Max(x => x.Top + x.Height);
            Point bottomRight = new Point(rightX, bottomY);

            Rect bounds = new Rect(topLeft, bottomRight);

            bounds.Offset(moveOffset);
            return bounds;
        }

        public static Size GetCanvasSize(this List<VisualElement> visualElements)
        {
            // Canvas is taken from the first element's panel, so the list must be non-empty and
            // that element must have a parent panel.
            Canvas mainCanvas = visualElements.First().ParentShownPanel.MainCanvas;

            return new Size(mainCanvas.Width, mainCanvas.Height);
        }

        internal static void SetIds(this List<VisualElement> visualElements)
        {
            foreach (var visualElement in visualElements)
            {
                // Id zero marks an element without an id; existing ids are kept.
                if (visualElement.Id == 0)
                {
                    visualElement.Id = Kernel.GetNewId();
                }
            }
        }

        internal static List<VisualElement> OnlyFiltered(this List<VisualElement> visualElements)
        {
                // Returns a new list, so callers can use List.ForEach while the original list
                // stays unchanged.
                return visualElements.Where(x => x.VisibilityFilterPassed).ToList();
        }
    }
}
