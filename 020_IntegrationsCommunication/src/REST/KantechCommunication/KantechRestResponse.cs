using System;
using System.Linq;
using IntegrationsCommunication.REST.KantechCommunication.XmlElements;
using IntegrationsCommunication.REST.Serialization;
using RestSharp;

namespace IntegrationsCommunication.REST.KantechCommunication
{
    /// <summary>
    /// used to handle multiple pages result from list call by calling this method again and
    /// check if result has more data with: MoreResultAvailable
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class KantechRestResponse<T>
    {
        /// <summary>
        /// Timeout exception
        /// </summary>
        public Exception ex;

        /// <summary>
        /// When call is ok, there can be sill be a standard error, this flag set this. If after response parsing if standard error is found, then 
        /// this flag is set to true.
        /// </summary>
        public bool isStandardFault = false;

        /// <summary>
        /// Intern has error flag
        /// </summary>
        private bool hasError;

        private KantechRestStandardFaultException standard;

        private KantechRestServiceCommandResultInfo commandResultInfo;

        private KantechXmlFriendlyErrorCodeText friendlyErrorTxt;


        /// <summary>
        /// Timinout have error, must instanciate to have hasError = false
        /// </summary>
        public KantechRestResponse()
        {
            // The parameterless form starts in the error state with no ErrorNumber, and is used to
            // report a timeout.
            this.HasError = true;
        }

        /// <summary>
        /// property ErrorNumber in this class is used when there is successive call.
        /// when  Not seeting this property to -1 in case this object has already been used
        /// for a successive call, the hasError will be set to false and the error  may be lost.
        /// </summary>
        public int? ErrorNumber { get; set; }

        /// <summary>
        /// constructor will build object by checking error returned by kantech converter
        /// </summary>
        /// <param name="resp"></param>
        public KantechRestResponse(IRestResponse<T> resp)
        {
            // A null response is reported as an error with number -1, and RestResponse stays null,
            // so ResultData would throw if read.
            if (resp == null)
            {
                this.hasError = true;
                this.ErrorNumber = -1;
            }
            else
            {
                this.RestResponse = resp;

                // Only one reply shape is parsed, chosen by the closing tag of the content; the
                // checks run in this order and the first match wins.
                if (KantechHelper.IsStandardFaultError(resp.Content))//check if it is a standard fault
                {
                    var deserialize = new KantechXmlDeserializer();
                    this.standard = deserialize.Deserialize<KantechRestStandardFaultException>(this.RestResponse);
                    if (this.standard != null)
                    {
                        // The flag is set only when deserializing gives an object, so a fault
                        // document that fails to parse falls through to the HTTP checks below.
                        this.isStandardFault = true;
                    }
                }
                else if (KantechHelper.IsServiceCommandResultInfo(resp.Content))//check if it is a ServiceCommandResultInfo
                {
                    var deserialize = new KantechXmlDeserializer();
                    this.commandResultInfo = deserialize.Deserialize<KantechRestServiceCommandResultInfo>(this.RestResponse);
                    if (this.commandResultInfo != null)
                    {
                        // A ServiceCommandResultInfo counts as a fault only when HasFault says so;
                        // a successful command result can also arrive in this shape.
                        if (this.commandResultInfo.HasFault)
                        {
                            this.isStandardFault = true;
                        }
                        else
                        {
                            this.isStandardFault = false;
                        }
                        
                    }
                }
                else if(KantechHelper.IsFriendlyErrorCodeText(resp.Content))
                {
                    var deserialize = new KantechXmlDeserializer();
                    this.friendlyErrorTxt = deserialize.Deserialize<KantechXmlFriendlyErrorCodeText>(this.RestResponse);
                    if (this.friendlyErrorTxt != null)
                    {
                        // A friendly error text does not set isStandardFault; its message is
                        // kept unless a transport or HTTP error overwrites ErrorMessage.
                        this.ErrorMessage = this.friendlyErrorTxt.ErrorSmartlinkCode;
                    }
                }



                // Transport or deserialization failures win over anything found in the content,
                // unless a fault document was also recognized.
                if (resp.ErrorException != null && !this.isStandardFault)//http error or serialisation error
                {
                    this.ex = resp.ErrorException;
                    this.ErrorMessage = resp.ErrorMessage;
                    this.ErrorNumber = -1;
                    this.hasError = true;
                }
                else if (this.isStandardFault && resp.ErrorException == null)//some standard fault occured but no exception
                {
                    if (this.commandResultInfo != null)
                    {
                        if (this.commandResultInfo.Fault != null)
                        {
                            // GetErrorNb must run before ErrorNb is read, since it fills ErrorNb
                            // by parsing the fault message.
                            this.commandResultInfo.Fault.GetErrorNb();
                            this.ErrorMessage = this.commandResultInfo.Fault.Message;
                            if (this.commandResultInfo.Fault.ErrorNb != null)
                            {
                                // When no number can be parsed from the message, ErrorNumber keeps
                                // its previous value, which is null for a new object.
                                this.ErrorNumber = this.commandResultInfo.Fault.ErrorNb.Value;
                            }
                        }
                        else
                        {
                            this.ErrorMessage = this.commandResultInfo.StatusMessage;
                            this.ErrorNumber = -1;
                        }


                    }
                    else
                    {
                        // This branch is reached only when standard was deserialized, since
                        // isStandardFault is set here only from the two document types.
                        this.standard.GetErrorNb(); //parse to find error numb in message
                        this.ErrorMessage = this.standard.Message;
                        if (this.standard.ErrorNb != null)
                        {
                            this.ErrorNumber = this.standard.ErrorNb.Value;
                        }
                    }
                   

                    this.hasError = true;
                }
                else if (this.isStandardFault && resp.ErrorException != null) // both
                {
                    // Both the exception and the fault are kept: the HTTP message comes first and
                    // the fault text is appended to it.
                    this.ex = resp.ErrorException;
                    this.ErrorMessage = resp.ErrorMessage;
                    if (this.commandResultInfo != null)
                    {
                        if (this.commandResultInfo.Fault != null)
                        {
                            this.commandResultInfo.Fault.GetErrorNb();
                            this.ErrorMessage += this.commandResultInfo.Fault.Message;
                            if (this.commandResultInfo.Fault.ErrorNb != null)
                            {
                                this.ErrorNumber = this.commandResultInfo.Fault.ErrorNb.Value;
                            }
                        }
                        else
                        {
                            this.ErrorMessage += this.commandResultInfo.StatusMessage;
                            this.ErrorNumber = -1;
                        }


                    }
                    else
                    {
                        // Unlike the branch above, here the message is read before GetErrorNb,
                        // which only matters if parsing changes Message.
                        this.ErrorMessage += ", Smartlink error: " +  this.standard.Message;
                        this.standard.GetErrorNb(); //parse to find error numb in message
                        if (this.standard.ErrorNb != null)
                        {
                            this.ErrorNumber = this.standard.ErrorNb.Value;
                        }
                    }
                   
                    this.hasError = true;
                }
                else if( (int) resp.StatusCode >= 400)
                {
                    //http errors
                    this.ErrorMessage = "HTTP status" + resp.StatusDescription + resp.Content;
                    this.hasError = true;
                    this.ErrorNumber = -1;
                }
                else if (this.friendlyErrorTxt != null)
                {
                    // The friendly text is the reply itself, so its message is kept.
                    this.ErrorNumber = 0;
                    this.hasError = false;
                }
                else
                {
                    // On success the raw content becomes the message, so callers see the reply
                    // body plus " error nb:0".
                    this.ErrorMessage = resp.Content;
                    
                    this.ErrorNumber = 0;// no error
                    this.hasError = false;
                }

                
                
            }
            // Every path appends the number, so the message always ends with " error nb:" and
            // either the number or "null", for example "... error nb:-1".
            if (this.ErrorNumber != null)
            {
                this.ErrorMessage = this.ErrorMessage + " error nb:" + this.ErrorNumber.Value.ToString();
            }
            else
            {
                this.ErrorMessage += " error nb: null" ;
            }
            

        }

        public IRestResponse<T> RestResponse { get; set; }

        /// <summary>
        /// ResultData gives the data deserialized by RestSharp; it throws when the object was built
        /// without a response.
        /// </summary>
        public T ResultData
        {
            get { return this.RestResponse.Data; }
            
        }

        public string ErrorMessage { get; set; }

        public bool HasError
        {
            get { return this.hasError; }
            private set { this.hasError = value; }
        }
    }
}
