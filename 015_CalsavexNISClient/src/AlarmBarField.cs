using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// A field the alarm bar can show: the log field, the name of the property it shows (also the
    /// translation key of its check box), and whether the bar can sort by it.
    /// </summary>
    public class AlarmBarField
    {
        public AlarmBarField(EnumLogField field, string fieldName, bool canSort)
        {
            Field = field;
            FieldName = fieldName;
            CanSort = canSort;
        }

        public EnumLogField Field { get; }

        public string FieldName { get; }

        public bool CanSort { get; }
    }
}
