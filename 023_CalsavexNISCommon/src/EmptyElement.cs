/*
 * A placeholder device element: its app object has an empty name and an empty states string, and
 * its visual is a blank Canvas that is assigned before the base synoptic-table initialization
 * runs.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Calsavex.NIS.Common
{
  [Serializable]
  public class EmptyElement : DeviceElement
  {
    public EmptyElement() : base()
    {
        this._AppObject = new AppObject();
        this._AppObject.Name = "";
        this._AppObject.StringStates = "";
    }

    public override void InitForSynopticTable(Canvas canvas)
    {
        this.WPFElement = new Canvas();
        base.InitForSynopticTable(canvas);
    }
  }
}
