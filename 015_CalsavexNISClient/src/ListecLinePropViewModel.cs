/*
 * Backs the property editor for one Listec line, holding its name, line number and cable type and
 * checking them through rules registered with the base view model. The constructor taking a
 * ListecLine copies its values in and collects the ListecLine children that
 * GlobalMethods.FindAllChildren returns for its root, for a uniqueness check. Changes to
 * LineNumber or Cable re-run their rule through the PropertyChanged handler, and InitData runs
 * both rules again.
 */
namespace Calsavex.NIS.Client;

using Helpers;
using Calsavex.NIS.Client.Devices.Listec;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

internal class ListecLinePropViewModel : BasePropControlViewModel
{
    private string cable = "";
    private List<ListecLine> Lines = new List<ListecLine>();

    private int line;
    public int LineNumber
    {
        get => line;
        set
        {
            _ = SetProperty(ref line, value);
        }
    }

    public string Cable
    {
        get => cable;
        set
        {
            _ = SetProperty(ref cable, value);
        }
    }

    /// <summary>
    /// True when another line uses LineNumber. With no MainObject any match counts; otherwise the
    /// edited line is skipped by Id, so keeping number 2 on a line already numbered 2 passes.
    /// </summary>
    public bool LineExists()
    {
        bool ret = false;

        foreach (var s in Lines)
        {
            if (MainObject == null)
            {
                if (s.Nb != LineNumber)
                    continue;

                ret = true;
                break;
            }

            if (s.Nb == LineNumber &&
                s.Id != MainObject.Id)
            {
                ret = true;
                break;
            }
        }

        return ret;
    }

    public ListecLinePropViewModel(Helpers.INavigator navigator, ITorlaren torlaren, List<AppObject> objs, ListecLine ob)
        : this(navigator, torlaren, objs)
    {
        MainObject = ob;
        Name = ob.Name;
        LineNumber = ob.Nb;
        Cable = ob.Cable;

        // Lines is filled only after LineNumber was assigned above, so the uniqueness check must
        // run again once the list is loaded, which InitData does.
        var root = FindRoot(MainObject);
        if (root != null)
            Lines = GlobalMethods.FindAllChildren(root, AppObjects).Where(x => x is ListecLine).OfType<ListecLine>().ToList();
    }

    internal ListecLinePropViewModel(Helpers.INavigator navigator, ITorlaren torlaren, List<AppObject> objs = null)
        : base(navigator, torlaren, objs)
    {
        PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ListecPropControl_PropertyChanged);
        AddRule(nameof(LineNumber), () => ValidateLineNumber());
        AddRule(nameof(Cable), () => ValidateCable());
        LineNumber = 1;
    }

    public string LabelCable { get => Translation.dictionary.Instance["Cable type"]; }

    private RuleResult ValidateCable()
    {
        try
        {
            // Null, empty or whitespace-only text such as "  " is rejected.
            if (string.IsNullOrEmpty(Cable) || string.IsNullOrWhiteSpace(Cable))
            {
                return new RuleResult(Translation.dictionary.Instance["Field cannot be empty"]);
            }
        }
        catch (Exception e)
        {
            LogsTools.AddErrorToFileWithInnerExceptions("ListecLinePropViewModel Validate cable error ", e);
        }

        return RuleResult.Valid;
    }

    private RuleResult ValidateLineNumber()
    {
        try
        {
            // Only 1 and 2 pass: 0 or 3 fail, as does 2 when another line under the root already
            // has 2. If the check throws, the error is logged and the value counts as valid.
            if (LineNumber < 1 || LineNumber > 2 || LineExists())
            {
                return new RuleResult(Translation.dictionary.Instance["Wrong value"]);
            }
        }
        catch (Exception e)
        {
            LogsTools.AddErrorToFileWithInnerExceptions("ListecLinePropViewModel Validate number error ", e);
        }

        return RuleResult.Valid;
    }

    private void ListecPropControl_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        OnPropertyNameChanged(sender, e);

        if (e.PropertyName == nameof(LineNumber))
        {
            Validate(nameof(LineNumber));
        }

        if (e.PropertyName == nameof(Cable))
        {
            Validate(nameof(Cable));
        }
    }

    public override void InitData()
    {
        base.InitData();

        Validate(nameof(LineNumber));
        Validate(nameof(Cable));
    }

    /// <summary>
    /// Writes the edited values into MainObject itself and returns it, so no new object is built;
    /// the cast yields null when T is not compatible.
    /// </summary>
    public override T GetNewAppObject<T>()
    {
        (MainObject as ListecLine).Name = Name;
        (MainObject as ListecLine).Nb = LineNumber;
        (MainObject as ListecLine).Cable = Cable;
        return MainObject as T;
    }
}
