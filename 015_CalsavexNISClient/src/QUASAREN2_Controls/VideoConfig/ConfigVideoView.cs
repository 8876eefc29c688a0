/*
 * Provides a fixed-size window for configuring video views, shown only to Service clients. The
 * constructor sets the button captions, attaches a new view model and fills the object tree with
 * application objects fetched through the message sender. Saving hands off entirely to the view
 * model, and refreshing does nothing.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System.Collections.Generic;
using System.Windows;
using Translation;

namespace Calsavex.NIS.Client.QUASAREN2_Controls.VideoConfig
{
  public partial class ConfigVideoView : CfgControlWithVideoViewValidations
  {
    List<AppObject> quasarenObjects;

    public ConfigVideoView()
    {
      InitializeComponent();
      buttonAddView.Content = Texts.Add;
      buttonRemoveView.Content = Texts.Remove;

      ViewModel = new ConfigVideoViewViewModel();

      // The fetched list stays in a field as well as being handed to the tree.
      quasarenObjects = MessagesSender.Instance.GetAppObjects();
      nAppObjectsTree.Init(quasarenObjects, false, true, null);
    }

    public override EnumButtons WindowButtons => EnumButtons.Ok;

    public override string WindowName => Texts.VideoViews;
    /// <summary>
    /// Any other client type hides this control.
    /// </summary>
    protected override bool ShouldBeVisible => ClientInfo.AppClientType == ClientType.Service;

    public override Size WindowSize => new Size(1200, 700);
    internal override void OnRefresh()
    {
    }
    internal override void OnSave()
    {
      ViewModel.Save();
    }
  }
}
