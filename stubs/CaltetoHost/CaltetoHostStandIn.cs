// Stand-in for the lock-management host's TCP interface (frames "STP/00/<byte length>/" + XML), for
// tests and tries of the Calteto driver; not the maker's server. It keeps a small database (record
// lists, user records, online door states, an audit trail and one encoder) and answers every
// request from it: list reads page by the request's StartingFrom.../MaxCount, user calls change the
// user records, encoder calls work on the key lying on the encoder, door orders change door states.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace CaltetoHost
{
    public class OnlineDoorState
    {
        public string DoorID { get; set; }
        public int DoorType { get; set; }
        public int CommStatus { get; set; } = 1;
        public int DoorStatus { get; set; } = 1;
        public int BatteryStatus { get; set; }
        public int TamperStatus { get; set; }
    }

    public class EncoderKey
    {
        public string ROMCode { get; set; }
        public int LockerStatus { get; set; } = 3;
        public string LockerID { get; set; }
        public int LockerStatus2 { get; set; } = 3;
        public string LockerID2 { get; set; }
    }

    public class CaltetoHostStandIn : IDisposable
    {
        static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        // A user record holds every field of the host's user table, in this order, with its default.
        static readonly string[] UserFields =
        {
            "ExtUserID=", "FirstName=", "LastName=", "Title=", "Office=0", "AuditOpenings=0", "UseADA=0",
            "UseAntipassback=0", "LockdownEnabled=0", "OverrideLockdown=0", "OverridePrivacy=0", "UseLockCalendar=0",
            "CalendarID=0", "GPF1=", "GPF2=", "GPF3=", "GPF4=", "GPF5=", "AutoKeyEdit.ROMCode=",
            "UserActivation=2000-01-01T00:00:00", "UserExpiration.Enabled=0", "UserExpiration=2000-01-01T00:00:00",
            "KeyExpirationDifferentFromUserExpiration=0", "KeyRevalidation.UpdatePeriod=0",
            "KeyRevalidation.UnitOfUpdatePeriod=0", "CurrentKeyExists=0", "CurrentROMCode=", "CurrentKeyPeriod=",
            "CurrentKeyStatus=0", "PINEnabled=0", "PINCode=", "WiegandCode=", "IsBanned=0",
            "KeyIsCancellableThroughBlacklist=0", "LocationFunctionTimezoneTableID=0", "MobileAppType=0", "PhoneNumber=",
            "AuthorizationCodeList=", "CaltetoDB.AccessPermissionList.User_Door=", "CaltetoDB.AccessPermissionList.User_Zone=",
            "CaltetoDB.MembershipList.User_Group=", "CaltetoDB.AccessPermissionList.User_Location=",
            "CaltetoDB.AccessPermissionList.User_Function="
        };

        static readonly Dictionary<string, int> OrderDoorStatus = new Dictionary<string, int>
        {
            { "Open", 0 }, { "EmergencyOpen", 4 }, { "EmergencyClose", 5 }, { "EndOfEmergency", 1 },
            { "StartOfficeMode", 0 }, { "EndOfficeMode", 1 }
        };

        readonly TcpListener listener;
        readonly object sync = new object();
        readonly Dictionary<string, List<XElement>> lists = new Dictionary<string, List<XElement>>();
        readonly List<OnlineDoorState> doorStates = new List<OnlineDoorState>();
        readonly List<XElement> auditTrail = new List<XElement>();
        readonly List<TcpClient> clients = new List<TcpClient>();
        volatile bool running = true;

        public CaltetoHostStandIn()
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>Request names in the order they arrived.</summary>
        public List<string> Requests { get; } = new List<string>();

        /// <summary>The key lying on the encoder, or null.</summary>
        public EncoderKey KeyOnEncoder { get; set; }

        /// <summary>Adds a record to a list table, e.g. "CaltetoDBDoorList" or "CaltetoDBZoneList".</summary>
        public void AddRecord(string list, string itemName, params object[] fields)
        {
            lock (sync)
                GetList(list).Add(new XElement(itemName, fields));
        }

        public void AddUser(string extUserId, params object[] fields)
        {
            lock (sync)
            {
                var user = NewUser();
                user.Element("ExtUserID").Value = extUserId;
                foreach (XElement f in fields.OfType<XElement>())
                    user.Element(f.Name).ReplaceNodes(f.Nodes());
                GetList("CaltetoDBUserList").Add(user);
            }
        }

        /// <summary>A copy of the user record, or null.</summary>
        public XElement GetUser(string extUserId)
        {
            lock (sync)
            {
                var user = FindUser(extUserId);
                return user == null ? null : new XElement(user);
            }
        }

        public OnlineDoorState SetDoorState(string doorId, Action<OnlineDoorState> change = null)
        {
            lock (sync)
            {
                var state = doorStates.FirstOrDefault(d => d.DoorID == doorId);
                if (state == null)
                    doorStates.Add(state = new OnlineDoorState { DoorID = doorId });
                change?.Invoke(state);
                return state;
            }
        }

        /// <summary>Appends an audit event with the next event id, which it returns.</summary>
        public int AddAuditEvent(DateTime time, int operation, string doorId, int subjectType, string subjectId, int isExit = 0)
        {
            lock (sync)
            {
                int id = auditTrail.Count + 1;
                auditTrail.Add(new XElement("CaltetoDBAuditTrailEvent",
                    new XElement("EventID", id),
                    new XElement("EventDateTime", time.ToString("s", CultureInfo.InvariantCulture)),
                    new XElement("Operation", operation),
                    new XElement("IsExit", isExit),
                    new XElement("DoorID", doorId),
                    new XElement("SubjectType", subjectType),
                    new XElement("SubjectID", subjectId)));
                return id;
            }
        }

        public void Dispose()
        {
            running = false;
            listener.Stop();
            lock (clients)
                foreach (var c in clients)
                    c.Close();
        }

        void AcceptLoop()
        {
            while (running)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                lock (clients)
                    clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                while (running)
                {
                    string request = ReadFrame(stream);
                    if (request == null)
                        return;
                    XElement response;
                    try { response = Answer(XElement.Parse(request)); }
                    catch (Exception e) { response = new XElement("RequestResponse", new XElement("RequestName"), Error(2, e.Message)); }
                    byte[] reply = Frame(response);
                    stream.Write(reply, 0, reply.Length);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally { client.Close(); }
        }

        /// <summary>Reads "STP/00/<n>/" and then the n bytes of XML that follow it.</summary>
        static string ReadFrame(Stream stream)
        {
            var header = new StringBuilder();
            int slashes = 0;
            while (slashes < 3)
            {
                int b = stream.ReadByte();
                if (b < 0)
                    return null;
                header.Append((char)b);
                if (b == '/')
                    slashes++;
            }
            int length = int.Parse(header.ToString().Split('/')[2]);
            var body = new byte[length];
            for (int read = 0; read < length;)
            {
                int n = stream.Read(body, read, length - read);
                if (n <= 0)
                    return null;
                read += n;
            }
            string xml = Latin1.GetString(body);
            return xml.Substring(xml.IndexOf("?>", StringComparison.Ordinal) + 2);
        }

        static byte[] Frame(XElement response)
        {
            string xml = "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>" + response.ToString(SaveOptions.DisableFormatting);
            return Latin1.GetBytes("STP/00/" + Latin1.GetByteCount(xml) + "/" + xml);
        }

        XElement Answer(XElement request)
        {
            string name = (string)request.Element("RequestName");
            XElement p = request.Element("Params") ?? new XElement("Params");
            lock (sync)
            {
                Requests.Add(name);
                XElement result;
                if (name == "GetInfo")
                    result = new XElement("Params", new XElement("ProtocolID", "STP"), new XElement("ProtocolVersion", "1.0"),
                        new XElement("DateTime", DateTime.Now.ToString("s", CultureInfo.InvariantCulture)), new XElement("DefaultLanguage", "en"));
                else if (name.EndsWith("List.Read", StringComparison.Ordinal))
                    result = ReadList(name.Substring(0, name.Length - ".Read".Length), p);
                else if (name == "CaltetoDBAuditTrail.Read")
                    result = ReadAuditTrail(p);
                else if (name == "OnlineDoor.GetOnlineStatusList")
                    result = OnlineStatus(p);
                else if (name.StartsWith("OnlineDoor.", StringComparison.Ordinal) && OrderDoorStatus.ContainsKey(name.Substring(11)))
                    result = DoorOrder(OrderDoorStatus[name.Substring(11)], p);
                else if (name == "Encoder.ReadKey")
                    result = ReadKey(p);
                else
                    result = UserCall(name, p);
                return new XElement("RequestResponse", new XElement("RequestName", name), result);
            }
        }

        static XElement Error(int code, string message)
        {
            return new XElement("Error", new XElement("Code", code), new XElement("Message", message));
        }

        List<XElement> GetList(string list)
        {
            if (!lists.TryGetValue(list, out var records))
                lists[list] = records = new List<XElement>();
            return records;
        }

        /// <summary>
        /// Pages a list: from the record whose id equals StartingFrom&lt;Id&gt; (that record
        /// included), at most MaxCount records; EOF is 1 when nothing follows the page. An id
        /// that no record has gives an empty last page (the list readers parse no error element).
        /// </summary>
        XElement ReadList(string list, XElement p)
        {
            var records = GetList(list);
            int start = 0;
            var from = p.Elements().FirstOrDefault(e => e.Name.LocalName.StartsWith("StartingFrom", StringComparison.Ordinal));
            if (from != null)
            {
                string idField = from.Name.LocalName.Substring("StartingFrom".Length);
                start = records.FindIndex(r => (string)r.Element(idField) == from.Value);
                if (start < 0)
                    start = records.Count;
            }
            int max = (int)p.Element("MaxCount");
            var page = records.Skip(start).Take(max).Select(r => new XElement(r));
            bool eof = start + max >= records.Count;
            return new XElement("Params", new XElement(list, page), new XElement("EOF", eof ? 1 : 0));
        }

        XElement ReadAuditTrail(XElement p)
        {
            int from = (int?)p.Element("StartingFromEventID") ?? 0;
            IEnumerable<XElement> events = auditTrail.Where(e => (int)e.Element("EventID") >= from);
            if ((int?)p.Element("DescendingOrder") == 1)
                events = events.Reverse();
            return new XElement("Params", new XElement("AuditTrail", events.Take((int)p.Element("MaxCount")).Select(e => new XElement(e))));
        }

        XElement OnlineStatus(XElement p)
        {
            var ids = p.Descendants("ExtDoorID").Select(e => e.Value).ToList();
            var states = doorStates.Where(d => ids.Count == 0 || ids.Contains(d.DoorID));
            return new XElement("Params", new XElement("OnlineStatusList", states.Select(d => new XElement("OnlineStatus",
                new XElement("DoorID", d.DoorID), new XElement("DoorType", d.DoorType), new XElement("CommStatus", d.CommStatus),
                new XElement("DoorStatus", d.DoorStatus), new XElement("BatteryStatus", d.BatteryStatus),
                new XElement("TamperStatus", d.TamperStatus)))));
        }

        XElement DoorOrder(int doorStatus, XElement p)
        {
            var results = new XElement("OnlineDoorActionResultList");
            foreach (var id in p.Descendants().Where(e => e.Name == "ExtDoorID" || e.Name == "DoorID").Select(e => e.Value))
            {
                var state = doorStates.FirstOrDefault(d => d.DoorID == id);
                var result = new XElement("OnlineDoorActionResult", new XElement("DoorID", id));
                if (state == null || state.CommStatus != 1)
                    result.Add(new XElement("ErrorCode", 2), new XElement("ErrorMessage", "Door is not online"));
                else
                {
                    state.DoorStatus = doorStatus;
                    result.Add(new XElement("ErrorCode", 0));
                }
                results.Add(result);
            }
            return new XElement("Params", results);
        }

        XElement ReadKey(XElement p)
        {
            if (KeyOnEncoder == null)
                return Error(10, "No key on encoder " + (string)p.Element("EncoderID"));
            var result = new XElement("Params", new XElement("ROMCode", KeyOnEncoder.ROMCode));
            if ((int?)p.Element("ReturnLockerData") == 1)
                result.Add(new XElement("LockerData",
                    new XElement("LockerStatus", KeyOnEncoder.LockerStatus), new XElement("LockerID", KeyOnEncoder.LockerID ?? ""),
                    new XElement("LockerStatus2", KeyOnEncoder.LockerStatus2), new XElement("LockerID2", KeyOnEncoder.LockerID2 ?? "")));
            return result;
        }

        static XElement NewUser()
        {
            return new XElement("CaltetoDBUser", UserFields.Select(f => new XElement(f.Substring(0, f.IndexOf('=')), f.Substring(f.IndexOf('=') + 1))));
        }

        XElement FindUser(string extUserId)
        {
            return GetList("CaltetoDBUserList").FirstOrDefault(u => (string)u.Element("ExtUserID") == extUserId);
        }

        /// <summary>Copies the sent fields into the user record; a field the table does not have is an error.</summary>
        static XElement SetFields(XElement user, XElement sent)
        {
            foreach (var field in sent.Elements())
            {
                var target = user.Element(field.Name);
                if (target == null)
                    return Error(6, "Unknown field " + field.Name.LocalName);
                target.ReplaceNodes(field.Nodes());
            }
            return null;
        }

        XElement UserCall(string name, XElement p)
        {
            string id = (string)p.Element("ExtUserID") ?? (string)p.Element("CaltetoDBUser")?.Element("ExtUserID");
            var user = FindUser(id);
            var ok = new XElement("Params", new XElement("ExtUserID", id));
            switch (name)
            {
                case "CaltetoDBUser.Insert":
                    if (string.IsNullOrEmpty(id) || user != null)
                        return Error(3, "User already exists: " + id);
                    user = NewUser();
                    var error = SetFields(user, p.Element("CaltetoDBUser"));
                    if (error != null)
                        return error;
                    GetList("CaltetoDBUserList").Add(user);
                    return ok;
                case "CaltetoDBUser.Update":
                case "CaltetoDBUser.Delete":
                case "Encoder.CaltetoDBUser.AssignNewKey":
                case "Encoder.CaltetoDBUser.UpdateCurrentKey":
                case "CaltetoDBUser.CancelKey":
                case "CaltetoDBUser.AssignNewMobileKey":
                    if (user == null)
                        return Error(4, "Unknown user: " + id);
                    break;
                default:
                    return Error(1, "Unknown request: " + name);
            }
            bool hasKey = (string)user.Element("CurrentKeyExists") == "1";
            switch (name)
            {
                case "CaltetoDBUser.Update":
                    var copy = new XElement(user);
                    var error = SetFields(copy, p.Element("CaltetoDBUser"));
                    if (error != null)
                        return error;
                    var users = GetList("CaltetoDBUserList");
                    users[users.IndexOf(user)] = copy;
                    return ok;
                case "CaltetoDBUser.Delete":
                    GetList("CaltetoDBUserList").Remove(user);
                    return ok;
                case "Encoder.CaltetoDBUser.AssignNewKey":
                    if (KeyOnEncoder == null)
                        return Error(10, "No key on encoder " + (string)p.Element("EncoderID"));
                    user.Element("CurrentKeyExists").Value = "1";
                    user.Element("CurrentROMCode").Value = KeyOnEncoder.ROMCode;
                    user.Element("CurrentKeyStatus").Value = "1";
                    return ok;
                case "Encoder.CaltetoDBUser.UpdateCurrentKey":
                    if (!hasKey || KeyOnEncoder == null || KeyOnEncoder.ROMCode != (string)user.Element("CurrentROMCode"))
                        return Error(11, "The key on the encoder is not the user's current key");
                    user.Element("CurrentKeyStatus").Value = "1";
                    return ok;
                case "CaltetoDBUser.CancelKey":
                    if (!hasKey)
                        return Error(12, "The user has no key");
                    user.Element("CurrentKeyExists").Value = "0";
                    user.Element("CurrentROMCode").Value = "";
                    user.Element("CurrentKeyStatus").Value = "0";
                    return ok;
                default:
                    if (string.IsNullOrEmpty((string)user.Element("PhoneNumber")))
                        return Error(13, "The user has no phone number");
                    user.Element("MobileAppType").Value = "1";
                    return ok;
            }
        }
    }
}
