/*
 * Typed client for the Saik REST API. Each public method asks SaikRestRequestBuilder for a
 * RestRequest, passes it through the RestCommunication instance set up in the constructor, and
 * wraps the raw IRestResponse in a SaikRestResponse that sorts success from error. Login is the
 * one call made without a token; every other call takes a token string that the builder places in
 * the Authorization header. Reference-typed results go through Send, which always returns a
 * response object. The integer person-state result goes through SendToReceiveVariable, which can
 * return null. Only the constructor that takes connection parameters prepares the client.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using IntegrationsCommunication.REST.Saik.JsonDto;
using RestSharp;

namespace IntegrationsCommunication.REST.Saik
{
    public class SaikRestCommunication
    {
        /// <summary>
        /// A stateless helper, created once in the constructor and shared by all calls.
        /// </summary>
        private SaikRestRequestBuilder _requestBuilder;
        public SaikBaseRestParam ConnectionParameters { get; set; }
        public bool isInitialized { get; set; }
        RestCommunication communication { get; set; }

        /// <summary>
        /// Leaves communication and _requestBuilder null, so any request method called on such an
        /// instance hits a null reference.
        /// </summary>
        public SaikRestCommunication()
        {
        }

        public SaikRestCommunication(SaikBaseRestParam connectionParameters)
        {
            ConnectionParameters = connectionParameters;
            communication = new RestCommunication(ConnectionParameters);
            // The timeout in the parameters is in seconds and RestSharp expects milliseconds, so
            // 30 becomes 30000 for both the overall and the read/write timeout.
            communication.restClient.Timeout = connectionParameters.Timeout * 1000;
            communication.restClient.ReadWriteTimeout = connectionParameters.Timeout * 1000;
            _requestBuilder = new SaikRestRequestBuilder();
            var saikJsonDeserializer = new SaikJsonSerializer();
            // RestSharp's default handlers are removed first, so only the two JSON content types
            // registered below get deserialized, and both go through the Saik serializer.
            communication.restClient.ClearHandlers();
            communication.restClient.AddHandler("application/json",saikJsonDeserializer);
            communication.restClient.AddHandler("text/json",saikJsonDeserializer);
            // Accepts the server certificate only when .NET reports no SSL policy errors, so a
            // self-signed or name-mismatched certificate makes the request fail.
            communication.restClient.RemoteCertificateValidationCallback =
                (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
        }
        
        public SaikRestResponse<List<SaikJsonDeviceItem>> GetDevices(string token)
        {
            return Send<List<SaikJsonDeviceItem>>(_requestBuilder.GetDevicesRequest(token));
        }
        
        public SaikRestResponse<List<SaikJsonKeyItem>> GetKeys(string token)
        {
            return Send<List<SaikJsonKeyItem>>(_requestBuilder.GetKeysRequest(token));
        }

        public SaikRestResponse<List<SaikJsonPersonItem>> GetPersons(string token)
        {
            return Send<List<SaikJsonPersonItem>>(_requestBuilder.GetPersonsRequest(token));
        }
        
        
        public SaikRestResponse<List<SaikJsonTimezoneItem>> GetTimezones(string token)
        {
            return Send<List<SaikJsonTimezoneItem>>(_requestBuilder.GetTimezonesRequest(token));
        }
        public SaikRestResponse<List<SaikJsonTimezoneItem>> SetTimezones(string token, SaikJsonTimezoneItem timezone)
        {
            // The endpoint takes an array, so the single timezone is wrapped in a one-element
            // list.
            return Send<List<SaikJsonTimezoneItem>>(_requestBuilder.SetTimezonesRequest(token, new List<SaikJsonTimezoneItem>(){ timezone }));
        }

        
        public SaikRestResponse<List<SaikJsonPersonGroup>> GetPersonGroups(string token)
        {
            return Send<List<SaikJsonPersonGroup>>(_requestBuilder.GetPersonGroupsRequest(token));
        }

        public SaikRestResponse<SaikJsonMessageResponse> DelPersonGroup(string token, int id)
        {
            return Send<SaikJsonMessageResponse>(_requestBuilder.DelPersonGroupsRequest(token,id));
        }

        public SaikRestResponse<List<SaikJsonPersonGroup>> SetPersonGroups(string token, List<SaikJsonPersonGroup> groups)
        {
            return Send<List<SaikJsonPersonGroup>>(_requestBuilder.SetPersonGroupsRequest(token, groups));
        }
        public SaikRestResponse<SaikJsonMessageResponse> AddVisitor(string token, SaikJsonVisitorItem item)
        {
            return Send <SaikJsonMessageResponse>(_requestBuilder.AddVisitorRequest(token, item));
        }
        public SaikRestResponse<SaikJsonMessageResponse> DeleteEmployee(string token, int employeeId)
        {
            return Send <SaikJsonMessageResponse>(_requestBuilder.DeleteEmployeeRequest(token, employeeId));
        }
        public SaikRestResponse<List<SaikJsonMessageResponse>> AddEmployees(string token, List < SaikJsonPersonItem> item)
        {
            return Send<List<SaikJsonMessageResponse>>(_requestBuilder.AddEmployeesRequest(token, item));
        }
        public SaikRestResponse<List<SaikJsonMessageResponse>> EditEmployees(string token, List < SaikJsonPersonItem> item)
        {
            return Send<List<SaikJsonMessageResponse>>(_requestBuilder.EditEmployeesRequest(token, item));
        }
        /// <summary>
        /// Uses SendToReceiveVariable because the result is a value type, which Send's class
        /// constraint rejects. Check the return for null before using it.
        /// </summary>
        public SaikRestResponse<int> SetPersonState(string token, SaikJsonPersonStateItemRequest r)
        {
            return SendToReceiveVariable<int>(_requestBuilder.SetPersonStateRequest(token, r));
        }
        public SaikRestResponse<List<SaikJsonPersonChangeStateInfo>> GetPersonState(string token)
        {
            return Send<List<SaikJsonPersonChangeStateInfo>>(_requestBuilder.GetPersonStateRequest(token));
        }
        public SaikRestResponse<List<SaikJsonKeyStateItem>> GetKeyStates(string token)
        {
            return Send<List<SaikJsonKeyStateItem>>(_requestBuilder.GetKeyStatesRequest(token));
        }
        public SaikRestResponse<List<SaikJsonEventItem>> GetEvents(string token, DateTime from, 
            DateTime to)
        {
            return Send<List<SaikJsonEventItem>>(_requestBuilder.GetEvents(token, from,to ));
        }

        public SaikRestResponse<List<SaikJsonEventTypeItem>> GetEventsTypes(string token)
        {
            return Send<List<SaikJsonEventTypeItem>>(_requestBuilder.GetEventsTypesRequest(token));
				
        }
        public SaikRestResponse<SaikJsonMessageResponse> ExecuteOrder(string token, SaikJsonOrderRequest req)
        {
            // The remote-execution endpoint takes an array, so the one order is wrapped in a list.
            return Send<SaikJsonMessageResponse>(_requestBuilder.ExecuteOrderRequest(token, new List<SaikJsonOrderRequest>(){ req}));
        }
        /// <summary>
        /// key and guest default to -1, which the builder treats as "no filter" and leaves out of
        /// the query.
        /// </summary>
        public SaikRestResponse<List<SaikJsonVisitorItem>> GetVisitors(string token, DateTime from, 
            DateTime to, int key = -1, int guest = -1)
        {
            return Send<List<SaikJsonVisitorItem>>(_requestBuilder.GetVisitorsRequest(token, from,to , key, guest));
        }
        public SaikRestResponse<List<SaikJsonActiveTimezoneResponse>> GetActiveTimezones(string token, SaikJsonActiveTimezoneRequest req)
        {
            return Send<List<SaikJsonActiveTimezoneResponse>>(_requestBuilder.GetActiveTimezonesRequest(token, req ));
        }
        
        public SaikRestResponse<List<SaikJsonKeyItem>> AssignEmployessToKeys(string token, List<SaikJsonKeyItem> list)
        {
            return Send<List<SaikJsonKeyItem>>(_requestBuilder.AssignEmployessToKeysRequest(token, list));
        }
       
        public SaikRestResponse<SaikJsonLoginResponse> Login(string user, string pass)
        {
            return Send<SaikJsonLoginResponse>(_requestBuilder.LoginRequest(user, pass));
        }

        /// <summary>
        /// Blocks on the task's Result, so the caller waits for completion just as it does with
        /// Send.
        /// </summary>
        private SaikRestResponse<T> SendAsync<T>(RestRequest request) where T : class, new()
        {
            var client_resp = new SaikRestResponse<T>();
            
            var resp = communication.SendAsync<T>(request);
            if(resp != null)
                client_resp = new SaikRestResponse<T>(resp.Result);
            return client_resp;
            
        }

        /// <summary>
        /// Unlike Send, this returns null instead of an error response when the transport gives
        /// back nothing.
        /// </summary>
        public SaikRestResponse<T> SendToReceiveVariable<T>(RestRequest request) where T : struct
        {
            SaikRestResponse<T> client_resp = null;
            var resp = communication.SendToReceiveVariable<T>(request);
            if(resp != null)
                client_resp = new SaikRestResponse<T>(resp);
            return client_resp;
        }
        /// <summary>
        /// Starts from the parameterless SaikRestResponse, whose HasError is true, so a null reply
        /// from the transport still reads as a failure. Otherwise the constructor that inspects
        /// status and exception decides the outcome.
        /// </summary>
        private SaikRestResponse<T> Send<T>(RestRequest request) where T:class ,new()
        {
            var client_resp = new SaikRestResponse<T>();
            var resp= communication.Send<T>(request);
            if(resp != null)
                client_resp = new SaikRestResponse<T>(resp);
            return client_resp;
        }
		

        /// <summary>
        /// The timezone id goes into the URL path, and the reply is read as a single message
        /// object.
        /// </summary>
        public SaikRestResponse<SaikJsonMessageResponse> DelTimezone(string token, int timezoneId)
        {
            return Send<SaikJsonMessageResponse>(_requestBuilder.DelTimezoneRequest(token,timezoneId));
        }
    }
}
