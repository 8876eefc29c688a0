/*
 * Builds the RestSharp request for each Saik endpoint. Every public method picks a relative path
 * and an HTTP method and hands them, with an optional token and body, to MakeRequest, which
 * applies the shared settings. Filters for events and reservations go into the resource string as
 * a query, ids for deletes go into the path, and collections are sent as JSON arrays. No state is
 * kept between calls, so one instance can build any number of requests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IntegrationsCommunication.REST.Saik.JsonDto;
using RestSharp;

namespace IntegrationsCommunication.REST.Saik
{
	public class SaikRestRequestBuilder
    {
		

        public SaikRestRequestBuilder()
        {
           
        }
        /// <summary>
        /// Every request gets JSON format, the Saik serializer for its body and a 10000 ms
        /// read/write timeout. An empty token means no Authorization header at all; otherwise the
        /// header is "Token &lt;token&gt;". A null data argument adds no body.
        /// </summary>
        private RestRequest MakeRequest(string url, Method method, string token  = "",  object data = null)
        {
            var restrequest = new RestRequest();
            restrequest.Method = method;
            restrequest.RequestFormat = DataFormat.Json;
            restrequest.Resource = url;
            restrequest.ReadWriteTimeout = 10000;
            restrequest.JsonSerializer = new SaikJsonSerializer();
            if (token != "")
                restrequest.AddHeader("Authorization", $"Token {token}");
            if (data != null)
                restrequest.AddJsonBody(data);

            return restrequest;
        }
			
        public RestRequest LoginRequest(string username, string password)
        {
            // Passes an empty token because the credentials themselves travel in the JSON body.
            return MakeRequest("v1/authorize", Method.POST,"", new SaikJsonLogin()
            {
                Login = username, Password = password
            });
        }
		
        public RestRequest GetDevicesRequest(string token)
        {
            return MakeRequest("v1/tab/devices", Method.GET,token );
				
        }
        
        public RestRequest GetKeysRequest(string token)
        {
            return MakeRequest("v1/tab/keys", Method.GET,token );
				
        }

        public RestRequest GetPersonsRequest(string token)
        {
            return MakeRequest("v1/tab/employees", Method.GET,token );
				
        }
        

        public RestRequest AssignEmployessToKeysRequest(string token, List<SaikJsonKeyItem> list)
        {
            return MakeRequest("v1/tab/keys", Method.POST, token, list);
				
        }
        
        public RestRequest GetTimezonesRequest(string token)
        {
            return MakeRequest("v1/tab/time-zones", Method.GET, token);
				
        }

        public RestRequest GetActiveTimezonesRequest(string token, SaikJsonActiveTimezoneRequest req)
        {
            return MakeRequest("v1/tab/time-zones-active-now", Method.GET, token,req);
				
        }
        
        public RestRequest GetPersonGroupsRequest(string token)
        {
            return MakeRequest("v1/tab/employees-groups", Method.GET,token );
				
        }
        
        public RestRequest DelPersonGroupsRequest(string token, int groupId)
        {
            // The group id becomes the last path segment, e.g. id 7 gives
            // "v1/tab/employees-groups/7".
            return MakeRequest("v1/tab/employees-groups/"+groupId, Method.DELETE,token );
				
        }
        
        public RestRequest SetPersonGroupsRequest(string token, List<SaikJsonPersonGroup> groups)
        {
            return MakeRequest("v1/tab/employees-groups", Method.POST,token, groups );
				
        }
        
        public RestRequest GetVisitorsRequest(string token, DateTime from, DateTime to, int key, int guest)
        {
            // The dates are put in with the same fixed sortable format as GetEvents, independent of
            // the current culture.
            var request_url = $"date_from={from.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)}&date_to={to.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)}";
            // -1 is the sentinel for "not given": key 5 with guest -1 appends only "&key_id=5".
            if (key != -1)
                request_url += $"&key_id={key}";
            if (guest != -1)
                request_url += $"&guest_id={guest}";
            // The query string is part of the resource path, not added as RestSharp parameters.
            return MakeRequest($"v1/tab/reservations?{request_url}", Method.GET,token);
				
        }
        
        public RestRequest AddVisitorRequest(string token, SaikJsonVisitorItem item)
        {
            return MakeRequest($"v1/tab/reservations", Method.POST, token, item );
				
        }

        public RestRequest DeleteEmployeeRequest(string token, int employeeId)
        {
            return MakeRequest($"v1/tab/employees/{employeeId}", Method.DELETE,token);
				
        }

        public RestRequest GetKeyStatesRequest(string token)
        {
            return MakeRequest("v1/tab/zkeys", Method.GET, token);
				
        }
        
        public RestRequest GetEvents(string token, DateTime from, DateTime to)
        {
            // The format carries no offset, so the times are sent exactly as the DateTime values
            // hold them, whatever their Kind. InvariantCulture keeps the separators fixed.
            string addr = $"?date_from={from.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)}&date_to={to.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)}";
            return MakeRequest($"v1/tab/events{addr}", Method.GET, token);
				
        }
			
        public RestRequest SetPersonStateRequest(string token, SaikJsonPersonStateItemRequest r)
        {
            // Posts to the same zkeys path that GetKeyStatesRequest and GetPersonStateRequest read
            // with GET.
            return MakeRequest("v1/tab/zkeys", Method.POST, token,  r);
				
        }
        
        /// <summary>
        /// Reads the person states back from the zkeys path that SetPersonStateRequest posts to.
        /// </summary>
        public RestRequest GetPersonStateRequest(string token)
        {
            return MakeRequest("v1/tab/zkeys", Method.GET, token);
        }

        public RestRequest GetEventsTypesRequest(string token)
        {
            return MakeRequest($"v1/tab/event-types", Method.GET, token);
				
        }
        
        public RestRequest ExecuteOrderRequest(string token, List<SaikJsonOrderRequest> req)
        {
            // The list is turned into an array before it becomes the body; both serialize as a
            // JSON array.
            return MakeRequest($"v1/tab/remote-execution", Method.POST, token, req.ToArray());
				
        }
			
        /// <summary>
        /// Internal, so only code in this assembly, such as SaikRestCommunication, can build
        /// employee requests. The same holds for the timezone set and delete builders below.
        /// </summary>
        internal RestRequest AddEmployeesRequest(string token, List<SaikJsonPersonItem> item)
        {
            return MakeRequest($"v1/tab/employees/", Method.POST, token, item.ToArray());
				
        }
			
        internal RestRequest EditEmployeesRequest(string token, List<SaikJsonPersonItem> item)
        {
            // Same path as AddEmployeesRequest; only PUT instead of POST marks an edit.
            return MakeRequest($"v1/tab/employees/", Method.PUT, token, item.ToArray());
				
        }
        internal RestRequest SetTimezonesRequest(string token, List<SaikJsonTimezoneItem> timezone)
        {
            return MakeRequest($"v1/tab/time-zones", Method.POST, token, timezone.ToArray());
				
        }

        internal RestRequest DelTimezoneRequest(string token, int timezoneId)
        {
            // The timezone id is the last path segment of the DELETE.
            return MakeRequest($"v1/tab/time-zones/{timezoneId}", Method.DELETE, token);
				
        }
    }
}
