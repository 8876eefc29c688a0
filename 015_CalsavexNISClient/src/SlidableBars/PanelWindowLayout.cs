/*
 * Wraps a Grid and hands out its row definitions by fixed index, so the grid must define at least
 * four rows.
 */
using System.Windows.Controls;

namespace Calsavex.NIS.Client.SlidableBars
{
    public class PanelWindowLayout
    {
        private Grid _mainGrid;
        public PanelWindowLayout(Grid grid)
        {
            _mainGrid = grid;
        }

        internal void UpdateLayout()
        {
            _mainGrid.UpdateLayout();
        }

        /// <summary>
        /// Index 3 is the bottom row, while indices 1 and 2 serve the top row and the config-menu
        /// row.
        /// </summary>
        public RowDefinition GetBottomRow()
        {
            return _mainGrid.RowDefinitions[3];
        }

        public RowDefinition GetTopRow()
        {
            return _mainGrid.RowDefinitions[1];
        }

        public RowDefinition GetBottomRowConfigMenu()
        {
            return _mainGrid.RowDefinitions[2];
        }
    }
}
