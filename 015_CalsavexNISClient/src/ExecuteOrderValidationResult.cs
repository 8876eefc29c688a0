/*
 * Order-execution validation outcomes: OK or one of five named failure codes.
 */
namespace Calsavex.NIS.Client
{
    public enum ExecuteOrderValidationResult
    {
        OK,
        PIN_TO_SHORT,
        ORDER_NOT_SELECTED,
        NONE_ELEMENT_SELECTED,
        NONE_MESSAGE_ADDED,
        NONE_SUBSCRIPTION_ADDED
    }
}
