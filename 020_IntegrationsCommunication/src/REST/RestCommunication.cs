/*
 * Wraps a RestSharp client whose base URL comes from an IRestConfigurationBase, and offers plain,
 * generic, delete, async and value-type senders. Every sender handles failure the same way: it
 * stores the exception in RestCommunicationException and ErrorMessage, logs it through LogsTools
 * and returns null instead of a response, so callers must check for null. Send and
 * SendToReceiveVariable run Execute inside a lock on one shared object, so those two never overlap
 * on the same instance. The generic Send, SendDelete and SendAsync take no lock.
 */
using System;
using RestSharp;
using System.Threading.Tasks;
using Utilities;
namespace IntegrationsCommunication.REST
{
    public class RestCommunication
    {
        /// <summary>
        /// The parameterless constructor leaves this null, so it must be assigned before any send;
        /// otherwise each send lands in its catch and returns null.
        /// </summary>
        public RestClient restClient;
        private readonly IRestConfigurationBase restConfiguration;
        /// <summary>
        /// Nothing here clears this or ErrorMessage after a successful call, so both describe the
        /// most recent failure rather than the most recent request.
        /// </summary>
        public Exception RestCommunicationException { get; set; }
        public string ErrorMessage = "";
        private readonly object dual = new object();
        public RestCommunication()
        {

        }
        public RestCommunication(IRestConfigurationBase configuration)
        {
            this.restConfiguration = configuration;
            restClient = new RestClient();
            // RestSharp counts this in milliseconds, so requests time out after 10 seconds.
            this.restClient.Timeout = 10000;
            // MakeUrl is virtual and called from the constructor, so an override runs before a
            // derived constructor body and cannot rely on fields that body sets.
            MakeUrl();

        }

        internal virtual void MakeUrl()
        {
            restClient.BaseUrl = restConfiguration.GetUri();
        }

        public virtual IRestResponse Send(RestRequest request)
        {
            try
            {
                lock (dual)
                {
                    return restClient.Execute(request);
                }
            }
            catch (Exception ex)
            {
                RestCommunicationException = ex;
                ErrorMessage = ex.Message;
                LogsTools.AddLogToFile(ErrorMessage);
                // The exception is logged a second time, with its chain, only when an inner
                // exception exists.
                if (ex.InnerException != null)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions(ex.Message, ex);
                }
                return null;
            }
        }
        public virtual IRestResponse<T> SendDelete<T>(RestRequest request) where T : class, new()
        {
            try
            {
                return restClient.Delete<T>(request);
            }
            catch (Exception ex)
            {
                RestCommunicationException = ex;
                ErrorMessage = ex.Message;
                LogsTools.AddLogToFile(ErrorMessage);
                if (ex.InnerException != null)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions(ex.Message, ex);
                }
                return null;
            }
        }
        public virtual IRestResponse<T> Send<T>(RestRequest request) where T : class, new()
        {
            try
            {
                return restClient.Execute<T>(request);
            }
            catch (Exception ex)
            {
                RestCommunicationException = ex;
                ErrorMessage = ex.Message;
                LogsTools.AddLogToFile(ErrorMessage);
                if (ex.InnerException != null)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions(ex.Message, ex);
                }
                return null;
            }
        }

        public virtual async Task<IRestResponse<T>> SendAsync<T>(RestRequest request) where T : class, new()
        {
            try
            {
                return await restClient.ExecuteTaskAsync<T>(request);
            }
            catch (Exception ex)
            {
                RestCommunicationException = ex;
                ErrorMessage = ex.Message;
                LogsTools.AddLogToFile(ErrorMessage);
                if (ex.InnerException != null)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions(ex.Message, ex);
                }
                return null;
            }
        }

        /// <summary>
        /// Meant for bodies that hold a single value type such as an int. It is locked like Send,
        /// and null again means failure.
        /// </summary>
        public virtual IRestResponse<T> SendToReceiveVariable<T>(RestRequest request) where T : struct
        {
            try
            {
                lock (dual)
                {
                    return restClient.Execute<T>(request);
                }
            }
            catch (Exception ex)
            {
                RestCommunicationException = ex;
                ErrorMessage = ex.Message;
                LogsTools.AddLogToFile(ErrorMessage);
                if (ex.InnerException != null)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions(ex.Message, ex);
                }
                return null;
            }
        }
    }
}
