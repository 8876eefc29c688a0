/*
 * Command progress results. The six primary members take positional values: notFound 0, isWorking
 * 1, isFinish 2, errorResult 3, initialState 4 and acceptStop 5. Every other member is an
 * XmlIgnore alias of one of these, so XML serialization uses only the primary names.
 */
namespace Calsavex.NIS.Common.Comunication
{
    public enum CommandResult
    {
        notFound,
        isWorking,
        isFinish,
        errorResult,
        /// <summary>
        /// initialState is 4, not 0, so an unset CommandResult field reads as notFound. Adding a
        /// member above acceptStop would shift these numbers.
        /// </summary>
        initialState,
        acceptStop,
        /// <summary>
        /// Each alias shares its target's value, so Accepted == initialState is true. A switch
        /// cannot use an alias and its target as separate case labels, and ToString on the value 4
        /// is not sure to return initialState.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] Accepted = initialState,
        [System.Xml.Serialization.XmlIgnore] accepted = initialState,
        [System.Xml.Serialization.XmlIgnore] Queued = initialState,
        [System.Xml.Serialization.XmlIgnore] InQueue = initialState,
        [System.Xml.Serialization.XmlIgnore] Sent = initialState,
        [System.Xml.Serialization.XmlIgnore] CommandIssued = initialState,
        [System.Xml.Serialization.XmlIgnore] commandWaiting = initialState,
        [System.Xml.Serialization.XmlIgnore] PreInProgress = initialState,
        [System.Xml.Serialization.XmlIgnore] Confirmed = initialState,
        [System.Xml.Serialization.XmlIgnore] InProcess = isWorking,
        [System.Xml.Serialization.XmlIgnore] inProcess = isWorking,
        [System.Xml.Serialization.XmlIgnore] InProgress = isWorking,
        [System.Xml.Serialization.XmlIgnore] Inprogress = isWorking,
        [System.Xml.Serialization.XmlIgnore] ProcessInProgress = isWorking,
        [System.Xml.Serialization.XmlIgnore] commandInProgress = isWorking,
        [System.Xml.Serialization.XmlIgnore] OK = isFinish,
        [System.Xml.Serialization.XmlIgnore] Ok = isFinish,
        [System.Xml.Serialization.XmlIgnore] Success = isFinish,
        [System.Xml.Serialization.XmlIgnore] Succeed = isFinish,
        [System.Xml.Serialization.XmlIgnore] Succeded = isFinish,
        [System.Xml.Serialization.XmlIgnore] Sucessfull = isFinish,
        [System.Xml.Serialization.XmlIgnore] Completed = isFinish,
        [System.Xml.Serialization.XmlIgnore] completed = isFinish,
        [System.Xml.Serialization.XmlIgnore] CommandComplete = isFinish,
        [System.Xml.Serialization.XmlIgnore] OperationOver = isFinish,
        [System.Xml.Serialization.XmlIgnore] Performed = isFinish,
        [System.Xml.Serialization.XmlIgnore] commandCompeted = isFinish,
        [System.Xml.Serialization.XmlIgnore] Error = errorResult,
        [System.Xml.Serialization.XmlIgnore] Fail = errorResult,
        [System.Xml.Serialization.XmlIgnore] Failed = errorResult,
        [System.Xml.Serialization.XmlIgnore] failed = errorResult,
        [System.Xml.Serialization.XmlIgnore] ReturnError = errorResult,
        [System.Xml.Serialization.XmlIgnore] CommandError = errorResult,
        [System.Xml.Serialization.XmlIgnore] OperationFailed = errorResult,
        [System.Xml.Serialization.XmlIgnore] commandFailed = errorResult,
        /// <summary>
        /// The k-prefixed names map one to one onto the four states the other aliases use: started
        /// 4, in progress 1, success 2 and failure 3.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] kStarted = initialState,
        [System.Xml.Serialization.XmlIgnore] kInProgress = isWorking,
        [System.Xml.Serialization.XmlIgnore] kSuccessful = isFinish,
        [System.Xml.Serialization.XmlIgnore] kFailed = errorResult
    }

}
