/*
 * Input modes for a criterion, numbered 0 to 10 and then 30 and 31.
 */
namespace Calsavex.NIS.Common.CDG
{
    public enum CriterionInputMode_TypeDef
    {
        CIM_INACTIVE = 0,
        CIM_LK_STATE = 1,
        CIM_EL_ALARM = 2,
        CIM_EL_DAMAGE = 3,
        CIM_ALARM = 4,
        CIM_SAVE_ALARM = 5,
        CIM_DAMAGE = 6,
        CIM_SAVE_DAMAGE = 7,
        CIM_GROUP_ALARM = 8,
        CIM_ZONE_ALARM = 9,
        CIM_ZONE_DAMAGE = 10,
        /// <summary>
        /// Values 11 to 29 have no member, so casting one of them gives a value that Enum.IsDefined
        /// rejects.
        /// </summary>
        CIM_LS_DAMAGE = 30,
        CIM_LS_SAVE_DAMAGE = 31
    }
}
