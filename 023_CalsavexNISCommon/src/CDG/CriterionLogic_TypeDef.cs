/*
 * Logic operators for combining criteria: AND 0, OR 1, NAND 2, NOR 3.
 */
namespace Calsavex.NIS.Common.CDG
{
    public enum CriterionLogic_TypeDef
    {
        CLO_AND = 0,
        CLO_OR = 1,
        CLO_NAND = 2,
        CLO_NOR = 3
    }
}
