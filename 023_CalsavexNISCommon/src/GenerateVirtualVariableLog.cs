/*
 * Reaction that asks Variables to log the current value of one variable by id. Desc shows the
 * translated "Counter" label, plus the variable's name when the client cache has it.
 */
using System;

namespace Calsavex.NIS.Common
{
  [Serializable]
  public class GenerateVirtualVariableLog : CommandReaction
  {
    public Int64 VariableId { get; set; }

    public GenerateVirtualVariableLog()
      : base()
    {
    }

    public override String Desc
    {
      get
      {
        String desc = Translation.dictionary.Instance["Counter"];

        NumericVariableBase variable = ClientSide.VariableCache.Instance.GetVariable(VariableId);
        if (variable != null)
        {
          desc += ": " + variable.Name;
        }

        return desc;
      }
    }

    public override void Execute(object source)
    {
      Variables.Instance.LoggedCurrentValue(VariableId);
    }

  }
}
