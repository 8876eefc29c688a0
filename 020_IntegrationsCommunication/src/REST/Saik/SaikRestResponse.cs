/*
 * Wraps a RestSharp response and turns it into HasError, ErrorNumber and error text. Any status of
 * 400 or above is an error, and the constructor tries to pull a message out of the JSON body. For
 * lower statuses, a transport exception is an error; without one, the response counts as success
 * with ErrorNumber 0. Setting ErrorMessage also resets FullErrorMessage, so extra detail must be
 * appended afterwards.
 */
using System;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace IntegrationsCommunication.REST.Saik
{
    public class SaikRestResponse<T> 
    {
        /// <summary>
        /// An empty response counts as failed until a constructor shows otherwise.
        /// </summary>
        public SaikRestResponse() { HasError = true; }
        public int? ErrorNumber { get; set; }

        private string errorMessage = "";
        /// <summary>
        /// GetInnerExceptionMessage sets this to the innermost exception, and that exception's
        /// stack trace is then appended.
        /// </summary>
        private Exception ex;
        private bool hasError;
        private JToken JsonError;

        /// <summary>
        /// Returns true whenever the body parses as JSON, even if no message was found. For a body
        /// such as {"error":{"message":"x"}}, each top-level value is an object, so ErrorMessage
        /// becomes "x" and ErrorNumber is left alone. A primitive value is taken as the text
        /// itself, sets ErrorNumber to -1 and stops the loop. Empty or unparseable content gives
        /// "Error" with -1.
        /// </summary>
        private bool DeserialzieJsonMessage()
        {
            var ret_val = false;
            try
            {
                if (string.IsNullOrEmpty(RestResponse.Content))
                {
                    ErrorMessage = "Error"; ErrorNumber = -1;
                    return ret_val;
                }
                JsonError = JToken.Parse(RestResponse.Content);
                if (JsonError != null)
                {
                    if (JsonError.HasValues)
                        foreach (var v in JsonError.Values())
                        {
                            if (v.HasValues)
                                ErrorMessage = v.Value<string>("message");
                            else
                            {
                                ErrorMessage = v.ToString();
                                ErrorNumber = -1;
                                break;
                            }
                        }
                    else
                    {
                        ErrorMessage = "Error"; ErrorNumber = -1;
                    }
                    
                    if (string.IsNullOrEmpty(ErrorMessage))
                    {
                        ErrorMessage = "Error"; ErrorNumber = -1;
                    }

                    ret_val = true;
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = "Error"; ErrorNumber = -1;
            }

            return ret_val;
        }
        
        public SaikRestResponse(IRestResponse<T> resp)
        {
            errorMessage = "";
            if (resp == null)
            {
                HasError = true;
                ErrorNumber = -1;
                return;
            }
            RestResponse = resp;
            // Integer division drops the last two digits: 404 becomes 400 and counts as an error,
            // while 302 becomes 300 and does not. A status of 0, meaning no HTTP reply, falls into
            // the else branch.
            if (((int)RestResponse.StatusCode / 100) * 100 >= 400)
            {
                ErrorMessage = RestResponse.StatusDescription;
                HasError = true;
                
                if (!DeserialzieJsonMessage())
                {
                    // The parser has already put "Error" in ErrorMessage, so the HTTP status text
                    // is restored.
                    ErrorMessage = RestResponse.StatusDescription;
                    return;
                }
                
            }
            else
            {
                if (RestResponse.ErrorException != null)
                {
                    if (!DeserialzieJsonMessage())
                    {
                        ErrorMessage = RestResponse.ErrorMessage;
                        // Must come after the ErrorMessage assignment, because that setter
                        // overwrites FullErrorMessage.
                        FullErrorMessage += GetInnerExceptionMessage();
                        if (ex != null && ex.StackTrace != null) FullErrorMessage += ex.StackTrace;
                        ErrorNumber = -1;
                    }
                    HasError = true;
                    return;
                }
                ErrorNumber = 0;
                HasError = false;
            }
        }
        /// <summary>
        /// Holds the data of the web request's response.
        /// </summary>
        public IRestResponse<T> RestResponse { get; set; }
        /// <summary>
        /// that's for inner data structure inside result
        /// </summary>
        public T ResultData => RestResponse.Data;
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                errorMessage = value;
                // Keeps FullErrorMessage in step, discarding any detail appended earlier.
                FullErrorMessage = value;
            }
        }
        public string FullErrorMessage { get; set; }
        private string GetInnerExceptionMessage()
        {
            string inner_exception_message = " ";
            ex = RestResponse.ErrorException;
            // Walks the InnerException chain, adding each message on a new line after the leading
            // space.
            while (ex.InnerException != null)
            {
                inner_exception_message = inner_exception_message + Environment.NewLine + ex.InnerException.Message;
                ex = ex.InnerException;
            }
            return inner_exception_message;
        }
        public bool HasError
        {
            get { return hasError; }
            private set { hasError = value; }
        }
    }
}
