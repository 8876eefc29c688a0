/*
 * Function codes in three ranges: parameter reads 1–4, procedure calls 20–22, asynchronous server
 * data 30.
 */
namespace NorroTor.Enums
{
    public enum FuctionCode
    {
        GetParameterRequest = 1,
        GetNextParameterRequest = 2,
        GetParameterResponse = 3,
        GetParameterError = 4,

        ProcedureCallRequest = 20,
        ProcedureCallResponse = 21,
        ProcedureCallError = 22,

        AsynchronousDataFromServer = 30
    }
}
