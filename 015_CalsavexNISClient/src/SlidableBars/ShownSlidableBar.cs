/*
 * Pairs an ISlidableBarsView with the layout manager that its dock commands and drag-resizing act
 * on. The config-menu constructor gives the view a config-menu view model at once, while the other
 * constructor leaves content to Load. Load hands the panel's slidable bar template and the layout
 * manager to the view, refreshes it and writes the elapsed load time to the console.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.SlidableBars;
using System.Diagnostics;

namespace Calsavex.NIS.Client.SlidableBars
{
  public class ShownSlidableBar
  {
    IPanelWindowLayoutManager _layoutManager;
    Panel _panel;


    internal ISlidableBarsView ISlidableBarsView { get; private set; }
    internal EditedShownSlidableBar EditedShownSlidableBar { get; private set; }

    public ShownSlidableBar(ISlidableBarsView slidableBarsControl, IPanelWindowLayoutManager layoutManager, bool isConfigMenu)
    {
      _layoutManager = layoutManager;
      ISlidableBarsView = slidableBarsControl;
      // Passing the layout manager into the view model lets its bottom dock command and the view's
      // drag-resize reach the config menu rows.
      ISlidableBarsView.LoadViewModel(new SlidableBarsViewModel(SlidableBarInitMode.ForConfigMenu,layoutManager));
      ISlidableBarsView.RefreshLayout();
    }

    #region ctors
    public ShownSlidableBar(ISlidableBarsView slidableBarsControl, IPanelWindowLayoutManager shownPanelLayoutManager)
    {
      ISlidableBarsView = slidableBarsControl;
      _layoutManager = shownPanelLayoutManager;

      EditedShownSlidableBar = new EditedShownSlidableBar(this);
    }
    #endregion ctors

    #region Methods

    public void Load(Panel panelToLoad)
    {
      var stopWText = new Stopwatch();
      stopWText.Start();
      _panel = panelToLoad;
      ISlidableBarsView.LoadOnPanel(_panel.SlidableBarTemplate, _layoutManager);
      ISlidableBarsView.RefreshLayout();
      System.Console.WriteLine("load slide " + stopWText.ElapsedMilliseconds);
      stopWText.Stop();
    }

    public void StartEditMode()
    { 
      EditedShownSlidableBar.StartEditMode();
    }
    #endregion Methods
  }
}
