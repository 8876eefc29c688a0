/*
 * Keeps one TCP connection to the server and exchanges XML request and reply messages over it.
 * Connect opens the socket, sends a GetInfo handshake and starts a background thread. That thread
 * first loads the full configuration, then once a second polls door statuses and new audit events
 * and reports changes through the public events. Every exchange goes through SendAndRead, which
 * locks the shared Msg so the polling thread and public callers never mix one request with
 * another's reply. List reads page through the server, using the last received ID as the next
 * starting point until the reply marks the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using Calteto.Peripheral;
using Calteto.Messages;
using Calteto.Elements;
using Calteto.CaltetoDB;
using Calteto.Encoder;
using Calteto.Encoder.CaltetoDBUser;
using Calteto.CaltetoDB.Users;
using Calteto.CaltetoDB.Calendars;
using Calteto.CaltetoDB.TimezoneTables;
using Calteto.Events;

namespace Calteto
{
    // Klasa reprezentuje serwer aplikacji SSE.
    public sealed class CaltetoServer
    {        
        /// <summary>
        /// Created anew by each Connect call and null before that, which Connected treats as not
        /// connected.
        /// </summary>
        TcpClient server;
        /// <summary>
        /// Stream of server; the polling thread closes both when its loop ends.
        /// </summary>
        NetworkStream ns;
        /// <summary>
        /// Shared Msg used as the lock for every request/reply pair and as the helper that turns
        /// outgoing text into bytes and incoming bytes into text.
        /// </summary>
        Calteto.Messages.Msg messages;

        public string IP { get; set; }
        public int Port { get; set; }
        /// <summary>
        /// Keeps the loop in ThreadRun alive. Connect sets it from the handshake result; Disconnect
        /// or an IO or unexpected failure inside the loop clears it.
        /// </summary>
        public bool IsRun { get; set; }
        /// <summary>
        /// Mirrors TcpClient.Connected, which reports the state seen by the last socket operation,
        /// so a dropped peer can still read as connected until a read or write fails.
        /// </summary>
        public bool Connected =>
            server == null ? false : server.Connected;
        /// <summary>
        /// Raised once by the polling thread after it has closed the stream and the client.
        /// </summary>
        public event EventHandler IsChangedConnectedState;
        public event EventHandler<EventConfArgs> IsConfigurationChanged;
        public event EventHandler<EventDoorsArgs> IsDoorsStatusChanged;
        public event EventHandler<EventLogsArgs> IsLogsUpdated;

        /// <summary>
        /// Set by the first GetDoors run on the polling thread and replaced by EqualSetDoorList;
        /// status polling reads and updates the SDoor objects in it.
        /// </summary>
        public List<SDoor> DoorList { get; private set; }
        /// <summary>
        /// While true, the polling thread skips door status checks and audit reads;
        /// EqualSetDoorList sets it back to false.
        /// </summary>
        public bool IsUpdatingConfiguration { get; set; }         

        /// <summary>
        /// Tells GetDoors to store its result in DoorList. ThreadRun sets it before the first
        /// configuration load and GetDoors clears it, so later configuration reads do not replace
        /// DoorList.
        /// </summary>
        private bool isFirstList = false;
        /// <summary>
        /// Starting event ID for the next regular audit poll; moved forward after each regular poll
        /// that returns events.
        /// </summary>
        private int lastEventID;
        /// <summary>
        /// While true, GetCaltetoDBAuditEvents and GetCaltetoEventCardNumber send nothing.
        /// </summary>
        public bool FirstUpdate { get; set; }

        public CaltetoServer(string ip, int port, int lastEventID, bool firstUpdate)
        {
            IP = ip;
            Port = port;
            this.lastEventID = lastEventID;
            FirstUpdate = firstUpdate;
            // Each server instance has its own Msg, so the lock in SendAndRead only serializes
            // traffic on this connection.
            messages = new Messages.Msg();
        }    
        
        public bool Connect()
        {
            bool result = false;

            try
            {
                server = new System.Net.Sockets.TcpClient();
                // Waits at most 1000 ms for the connection. On timeout the method returns false
                // and no polling thread starts.
                if (server.ConnectAsync(IP, Port).Wait(1000))
                {
                    result = true;
                    ns = server.GetStream();
                    // Blocking reads give up after 20 s. In GetLengthOfMessage that failure is
                    // caught and the reply is skipped; in GetRestOfMessage it reaches the caller.
                    ns.ReadTimeout = 20000;
                    // The handshake goes out before the thread starts, so it is the first exchange
                    // on the socket. If it could not be sent, IsRun stays false and the thread's
                    // polling loop never runs.
                    IsRun = SendAndRead(new GetInfo());
                    // A background thread, so it does not keep the process alive on exit.
                    new Thread(() => { ThreadRun(); }) { IsBackground = true }.Start();
                }
            }
            catch (ArgumentNullException e)
            {
                Console.WriteLine("ArgumentNullException: {0}", e);
            }
            catch (SocketException e)
            {
                Console.WriteLine("Unable to connect to server\n   SocketException: {0}", e);
            }

            return result && Connected;
        }                       
        
        private void ThreadRun()
        {
            // Must come before GetCaltetoConfiguration so the first door list becomes DoorList,
            // which CheckStatusDoors iterates without a null check.
            isFirstList = true;
            GetCaltetoConfiguration();

            while (IsRun)
            {               
                    Thread.Sleep(1000);
                    try
                    {                        
                        // Door statuses are refreshed first, then audit events are read from the
                        // stored last ID; both are skipped while IsUpdatingConfiguration is true.
                        RefreshCaltetoElements();
                        GetCaltetoDBAuditEvents(lastEventID);
                    }
                    catch (TimeoutException e)
                    {
                        // A timeout only skips this round; the loop goes on polling.
                        Console.WriteLine("TimeOutException: {0}", e.Message);                    
                    }

                    catch (IOException e)
                    {
                        // An IO failure or any other exception stops polling, and the connection
                        // is closed below once the loop exits.
                        IsRun = false;
                        Console.WriteLine("IOExcpetion: {0}", e.Message);
                    }
                    catch (Exception e)
                    {
                        IsRun = false;
                        Console.WriteLine("Unable to send or read message\nException: {0}", e.Message);
                    }
            }

            Console.WriteLine("Disconnecting from CaltetoServer...");
            // The socket is closed here on the polling thread, after the loop, and not in
            // Disconnect.
            ns.Close();
            server.Close();

            // Listeners learn of the disconnect through this event, which is raised on the polling
            // thread.
            IsChangedConnectedState?.Invoke(this, new System.EventArgs());
        }
        
        public bool Disconnect()
        {
            // Only asks the polling thread to stop; the thread closes the socket at its next loop
            // check, so the value returned reflects the socket at this moment, before that close.
            IsRun = false;
            return !Connected;
        }

        private bool SendAndRead(Msg msgObject)
        {
            bool result = false;

            // Locks whole request/reply pairs so a reply cannot be read by a different caller than
            // the one that sent the request.
            lock (messages)
            {
                // Returns false without sending when the socket is down or not writable; the
                // paging loops stop on that.
                if (Connected && ns.CanWrite)
                {
                    SendMessage(msgObject.GetRequestXML());
                    ReadMessage(ref msgObject);
                    // True means the request was written, not that a reply was parsed, because
                    // ReadMessage can skip parsing.
                    result = true;
                }
            }

            return result;
        }
        
        private void SendMessage(string message)
        {                        
            // The shared Msg converts the request text to bytes, which are then written in a
            // single call.
            var messageBytes = messages.GetMessagesByte(message);
            ns.Write(messageBytes, 0, messageBytes.Length);            
        }

        private void ReadMessage(ref Msg msg)
        {
            string message = "";
            // After this call, message holds the body text that came with the header, and length
            // holds the body bytes still to read.
            int length = GetLengthOfMessage(ref message);

            // Parsing happens only for a positive remaining length; a failed header read returns
            // -1.
            if (length > 0)
            {                
                message += GetRestOfMessage(length);
                var xml = new XMLReader();
                xml.Read(message, ref msg);
            }
        }

        private int GetLengthOfMessage(ref string message)
        {
            // A single read of at most 32 bytes supplies both the header and the start of the
            // body.
            byte[] bytes = new byte[32];
            int loadedData = 0;
            try
            {
                loadedData = ns.Read(bytes, 0, bytes.Length);
            }
            catch(Exception e)
            {
                Console.WriteLine(e.ToString());
                // Read errors, including the 20 s timeout, come back as -1 so ReadMessage skips
                // this reply.
                return -1;
            }
            message = messages.Encoder.GetString(bytes, 0, loadedData);

            int startLenghtNumberIndex = 0;
            int lenghtNumberLengthIndex = 0;

            // Scans from index 4 for two '/' characters; the digits between them give the body
            // length in bytes. For a header ending in /512/ with its first slash at index 5, start
            // becomes 6, and the second slash at index 9 gives a digit count of 3.
            for (int i = 4; i < message.Length; i++)
            {
                // Exits on the pass after the second slash is found.
                if (lenghtNumberLengthIndex != 0)
                {
                    break;
                }

                switch (message[i])
                {
                    case '/':
                        if (startLenghtNumberIndex == 0)
                        {
                            startLenghtNumberIndex = i + 1;
                        }
                        else
                        {
                            lenghtNumberLengthIndex = i - startLenghtNumberIndex;
                        }
                        break;
                }
            }
            // With fewer than two slashes the substring is empty and int.Parse throws
            // FormatException, which reaches the caller.
            string messageLength = message.Substring(startLenghtNumberIndex, lenghtNumberLengthIndex);
            int length = int.Parse(messageLength);
            // Header text up to and including the second slash. Its byte count, not its character
            // count, marks where the body starts in the buffer, since a character may take several
            // bytes.
            string temp = message.Substring(0, lenghtNumberLengthIndex + startLenghtNumberIndex + 1);
            int startXMLData = messages.GetMessagesByte(temp).Length;

            // Leaves only the body text that arrived in the first chunk.
            message = message.Substring(lenghtNumberLengthIndex + startLenghtNumberIndex + 1);
            // Body bytes still unread: the stated length minus the buffer bytes after the header.
            // For example, length 512 and a 10-byte header leave 512 - (32 - 10) = 490. The buffer
            // size is used here, not loadedData.
            return length - (bytes.Length - startXMLData);
        }

        private string GetRestOfMessage(int length)
        {
            string result = string.Empty;

            while (length > 0)
            {
                int temp = length;
                // Reads chunks of at most 1024 bytes until the count reaches zero; 2500 bytes take
                // at least three reads (1024, 1024, 452).
                if (temp > 1024)
                {
                    temp = 1024;
                }

                byte[] bytes = new byte[temp];
                int size = ns.Read(bytes, 0, bytes.Length);
                result += messages.Encoder.GetString(bytes, 0, size);
                // Read may return fewer bytes than requested, so only the count actually read is
                // subtracted.
                length -= size;
            }

            return result;
        }
        
        //---------------------------------------------------------------------------Configuration---------------------------------------------------------------------------

        /// <summary>
        /// Gets full Calteto configuration
        /// </summary>
        /// <returns>Configuration object</returns>
        public CaltetoConfiguration GetCaltetoConfiguration()
        {
            CaltetoConfiguration conf = new CaltetoConfiguration();
            // Doors are read first; on the polling thread's first run, GetDoors also stores them
            // as DoorList.
            conf.Doors = GetDoors();
            conf.Lockers = GetCaltetoLockers();
            conf.Zones = GetCaltetoZones();
            conf.Locations = GetCaltetoLocations();
            conf.Functions = GetCaltetoFunctions();

            // The event is invoked on the calling thread before the configuration is returned to
            // the caller.
            OnConfChanged(new EventConfArgs() { CaltetoConf = conf });
            return conf;
        }

        #region Doors
        /// <summary>
        /// Gets list of doors from Calteto DB
        /// </summary>
        /// <returns>List of CaltetoDBDoor</returns>
        private List<CaltetoDBDoor> GetCaltetoDoors()
        {
            var doorList = new CaltetoDBDoorList();
            // Page size per request; pages continue until the server reports EOF or a request
            // cannot be sent.
            doorList.MaxCount = 1024;

            while (!doorList.EOF)
            {
                // Drops the last door of the previous page and sends its ID as the next starting
                // point. The code relies on the next page beginning with that door, otherwise it
                // would be missing from the result.
                if (doorList.ListCaltetoDBDoor.Count > 0)
                {
                    int lastIndex = doorList.ListCaltetoDBDoor.Count - 1;
                    doorList.StartigFromDoorID = doorList.ListCaltetoDBDoor[lastIndex].ExtDoorID;
                    doorList.ListCaltetoDBDoor.RemoveAt(lastIndex);
                }
                // A request that cannot be sent ends paging with whatever pages were already read.
                if (!SendAndRead(doorList)) break;
            }
            return doorList.ListCaltetoDBDoor;         
        }

        /// <summary>
        /// Gets list of doors
        /// </summary>
        /// <returns>list of SDoors</returns>
        private List<SDoor> GetDoors()
        {
            //List of all Doors in Calteto Database
            var dbDoorsList = new List<CaltetoDBDoorBase>();
            // Doors, hotel rooms and hotel suites are merged into one base-typed list, in that
            // order.
            dbDoorsList.AddRange(GetCaltetoDoors());
            dbDoorsList.AddRange(GetCaltetoHotelRooms());
            dbDoorsList.AddRange(GetCaltetoHotelSuits());                        
            
            //List of all online doors
            var orderOnline = new OrderOnlineDoorStatusList();
            // Sent without setting ExtDoorIDList; the statuses in the reply are matched to
            // database doors by ID below.
            SendAndRead(orderOnline);            
            var doorsList = new List<SDoor>();

            // When both lists are empty, an empty list is returned and DoorList is left unchanged.
            if (dbDoorsList.Count > 0 || orderOnline.OnlineDoorsStatusList.Count > 0)
            {
                foreach (var door in dbDoorsList)
                {
                    var sDoor = new SDoor();
                    sDoor.DBDoor = door;
                    // Pairs each database door with the status whose DoorID equals its ExtDoorID;
                    // Find returns the first match, or null when there is none.
                    sDoor.OnlineDoor = orderOnline.OnlineDoorsStatusList.Find(x => x.DoorID.Equals(door.ExtDoorID));

                    if(sDoor.OnlineDoor == null)
                    {
                        // Doors without a status are marked offline, and CheckStatusDoors does not
                        // ask for them.
                        sDoor.OfflineDoor = true;
                    }

                    doorsList.Add(sDoor);
                }                   

                // Only the first load after Connect sets DoorList; later calls just return the new
                // list, which a caller can pass to EqualSetDoorList.
                if (isFirstList)
                {
                    DoorList = doorsList;
                    isFirstList = false;
                }
            }

            return doorsList;
        }

        private void OnConfChanged(EventConfArgs ECArgs)
        {
            IsConfigurationChanged?.Invoke(this, ECArgs);
        }

        /// <summary>
        /// Compare current list of Doors with actual one and if differences refreshes DoorLIst.
        /// </summary>
        /// <param name="list">list returned from Calteto Server as GetDoors()</param>
        /// <returns>true if compared lists are the same, false otherwise.</returns> 
        public bool EqualSetDoorList(List<SDoor> list)
        {
            bool result = false;

            // The lists match only when DoorList exists, the counts agree and the IDs are equal
            // position by position. For example, [A, B] against [A, C] fails at index 1, and [A,
            // B] against [B, A] fails as well.
            if (DoorList != null && DoorList.Count == list.Count)
            {
                result = true;

                for (int i = 0; i < DoorList.Count; i++)
                {
                    if (DoorList[i].Id != list[i].Id)
                    {
                        result = false;
                        break;
                    }
                }
            }
                      
            // The old list is cleared in place before the swap, so anyone still holding it sees it
            // empty, and passing DoorList itself as list leaves DoorList empty.
            DoorList?.Clear();

            // DoorList is replaced whether or not the lists matched, and the update flag is
            // cleared so status and audit polling resume.
            DoorList = list;
            IsUpdatingConfiguration = false;

            return result;
        }

        #endregion

        #region Refresh Objects        

        /// <summary>
        /// Refreshes informations about Calteto SDoors and Calteto DBObjects
        /// </summary>
        private void RefreshCaltetoElements()
        {
            // Door status polling pauses while a configuration update is in progress.
            if (!IsUpdatingConfiguration)
            {
                CheckStatusDoors();
            }
        }
        
        /// <summary>
        /// Refreshes information about online and not ofline doors
        /// </summary>
        private void CheckStatusDoors()
        {
            var orderOnline = new OrderOnlineDoorStatusList();
            var doorsId = new List<string>();

            // Only doors that had a status when the configuration was loaded are asked for again.
            foreach(var door in DoorList)
            {
                if (!door.OfflineDoor)
                {
                    doorsId.Add(door.Id);
                }
            }

            orderOnline.ExtDoorIDList = doorsId;            

            // Statuses are applied only when the request could be sent.
            if (SendAndRead(orderOnline))
            {                
                RefreshStatusDoors(orderOnline.OnlineDoorsStatusList);
            }
        }

        /// <summary>
        /// Geter for DoorsList - Identificates doors by ID and update their status if they have changed
        /// </summary>
        /// <param name="doorL">List on online doors from CheckOnlineDoors()</param>
        private void RefreshStatusDoors(List<OnlineDoor> doorL)
        {
            foreach (var od in doorL)
            {
                // Statuses whose DoorID is not in DoorList are ignored.
                var door = DoorList.Find(p => { return (p.Id == od.DoorID); });

                if (door != null )
                {
                    // A door with no stored status takes the new one whole and raises a single
                    // event whose Value is true when communication is OK; no field-by-field
                    // comparison is done for it.
                    if (!door.OfflineDoor && door.OnlineDoor == null)
                    {
                        door.OnlineDoor = od;
                        OnDoorStatusChanged(new EventDoorsArgs() { Id = door.Id, Value = od.CommStatus == Enums.CommunicationStatus.communication_is_OK });
                        continue;
                    }

                    // Otherwise each field that differs is copied into the stored status and
                    // raises its own event carrying the new value in enu, so one status can raise
                    // up to three events.
                    if (door.OnlineDoor.CommStatus != od.CommStatus)
                    {
                        door.OnlineDoor.CommStatus = od.CommStatus;
                        OnDoorStatusChanged(new EventDoorsArgs() { Id = door.Id, enu = od.CommStatus, Value = od.CommStatus == Enums.CommunicationStatus.communication_is_OK });
                    }

                    if (door.OnlineDoor.TamperStatus != od.TamperStatus)
                    {
                        door.OnlineDoor.TamperStatus = od.TamperStatus;
                        // For tamper changes, Value is true when the new state is alarmed.
                        OnDoorStatusChanged(new EventDoorsArgs() { Id = door.Id, enu = od.TamperStatus, Value = od.TamperStatus == Enums.TamperStatus.alarmed });
                    }

                    if (door.OnlineDoor.DoorStatus != od.DoorStatus)
                    {
                        
                        door.OnlineDoor.DoorStatus = od.DoorStatus;
                        // Door state events leave Value at its default.
                        OnDoorStatusChanged(new EventDoorsArgs() { Id = door.Id, enu = od.DoorStatus });
                    }
                }
            }
        }

        private void OnDoorStatusChanged(EventDoorsArgs Eargs)
        {
            IsDoorsStatusChanged?.Invoke(this, Eargs);
        }
        #endregion

        #region Get Single DBObjects
        public List<CaltetoDBZone> GetCaltetoZones()
        {
            CaltetoDBZoneList zones = new CaltetoDBZoneList();
            // Page size 256; the loop ends when a reply sets EOF or a request cannot be sent.
            zones.MaxCount = 256;

            while (!zones.EOF)
            {
                if (zones.ListOfZone.Count > 0)
                {
                    int lastIndex = zones.ListOfZone.Count - 1;
                    zones.StartigFromZoneID = zones.ListOfZone[lastIndex].ExtZoneID;
                    zones.ListOfZone.RemoveAt(lastIndex);
                }
                if (!SendAndRead(zones)) break;
            }
            // Returns the list held by the request object, which has gathered every page read.
            return zones.ListOfZone;
        }

        public List<CaltetoDBLocation> GetCaltetoLocations()
        {
            CaltetoDBLocationList locations = new CaltetoDBLocationList();
            // Each of these list kinds uses its own page size; they all page the same way as
            // GetCaltetoDoors.
            locations.MaxCount = 100;

            while (!locations.EOF)
            {
                
                if (locations.ListOfLocations.Count > 0)
                {
                    int lastIndex = locations.ListOfLocations.Count - 1;
                    // The numeric-looking ID is turned into text with ToString to serve as the
                    // next starting point.
                    locations.StartigFromLocationID = locations.ListOfLocations[lastIndex].LocationID.ToString();
                    locations.ListOfLocations.RemoveAt(lastIndex);
                }
                if (!SendAndRead(locations)) break;
            }
            return locations.ListOfLocations;
        }

        public List<CaltetoDBFunction> GetCaltetoFunctions()
        {
            CaltetoDBFunctionList functions = new CaltetoDBFunctionList();
            functions.MaxCount = 100;

            while (!functions.EOF)
            {
                if (functions.ListOfFunctions.Count > 0)
                {
                    int lastIndex = functions.ListOfFunctions.Count - 1;
                    functions.StartigFromFunctionID = functions.ListOfFunctions[lastIndex].FunctionID.ToString();
                    functions.ListOfFunctions.RemoveAt(lastIndex);
                }
                if (!SendAndRead(functions)) break;
            }
            return functions.ListOfFunctions;
        }

        public List<CaltetoDBLocker> GetCaltetoLockers()
        {
            CaltetoDBLockerList lockers = new CaltetoDBLockerList();
            // Lockers page by the door ID of their last entry, in pages of 256.
            lockers.MaxCount = 256;



            while (!lockers.EOF)
            {
                if (lockers.ListOfLocker.Count > 0)
                {
                    int lastIndex = lockers.ListOfLocker.Count - 1;
                    lockers.StartigFromDoorID = lockers.ListOfLocker[lastIndex].ExtDoorID;
                    lockers.ListOfLocker.RemoveAt(lastIndex);
                }
                if (!SendAndRead(lockers)) break;
            }
            return lockers.ListOfLocker;
        }

        private List<CaltetoDBHotelRoom> GetCaltetoHotelRooms()
        {
            CaltetoDBHotelRoomList hotelRooms = new CaltetoDBHotelRoomList();
            // Hotel rooms and suites use the same 1024 page size as doors and are only read
            // through GetDoors.
            hotelRooms.MaxCount = 1024;

            while (!hotelRooms.EOF)
            {
                if (hotelRooms.ListOfHotelRoom.Count > 0)
                {
                    int lastIndex = hotelRooms.ListOfHotelRoom.Count - 1;
                    hotelRooms.StartigFromDoorID = hotelRooms.ListOfHotelRoom[lastIndex].ExtDoorID;
                    hotelRooms.ListOfHotelRoom.RemoveAt(lastIndex);
                }
                if (!SendAndRead(hotelRooms)) break;
            }
            return hotelRooms.ListOfHotelRoom;
        }

        private List<CaltetoDBHotelSuite> GetCaltetoHotelSuits()
        {
            CaltetoDBHotelSuiteList hotelSuits = new CaltetoDBHotelSuiteList();
            hotelSuits.MaxCount = 1024;

            while (!hotelSuits.EOF)
            {
                if (hotelSuits.ListOfHotelSuite.Count > 0)
                {
                    int lastIndex = hotelSuits.ListOfHotelSuite.Count - 1;
                    hotelSuits.StartigFromDoorID = hotelSuits.ListOfHotelSuite[lastIndex].ExtDoorID;
                    hotelSuits.ListOfHotelSuite.RemoveAt(lastIndex);
                }
                if (!SendAndRead(hotelSuits)) break;
            }
            return hotelSuits.ListOfHotelSuite;
        }

        #endregion

        #region Get Users

        /// <summary>
        /// Gets list of users from Calteto Database.
        /// </summary>
        /// <returns>List of CaltetoDBUser</returns>
        public List<CaltetoDBUser> GetCaltetoUsers()
        {            
           return GetCaltetoUserList();
        }

        public CaltetoDBUser GetCaltetoUser(string userId)
        {
            // Returns the first entry of the reply; an empty result makes the indexer throw
            // ArgumentOutOfRangeException.
            return GetCaltetoUserList(userId)[0];
        }

        /// <summary>
        /// Gets list of users
        /// </summary>
        public List<CaltetoDBUser> GetCaltetoUsers(string userId)
        {
            return GetCaltetoUserList(userId);
        }

        private List<CaltetoDBUser> GetCaltetoUserList(string userId = "")
        {
            CaltetoDBUserList caltetoUserList = new CaltetoDBUserList();
            // An empty userId reads all users in pages of 1024; any other value asks for one
            // record, starting at that ID.
            if (userId == "")
            {
                caltetoUserList.MaxCount = 1024;
            }
            else
            {
                caltetoUserList.MaxCount = 1;
                caltetoUserList.StartingFromExtUserID = userId.ToString();
            }

            // The loop also needs MaxCount of at least 1, which both branches above meet, so the
            // single-user read can run.
            while (!caltetoUserList.EOF && caltetoUserList.MaxCount >= 1)
            {
                if (caltetoUserList.ListCaltetoDBUser.Count > 0)
                {
                    int lastIndex = caltetoUserList.ListCaltetoDBUser.Count - 1;
                    caltetoUserList.StartingFromExtUserID = caltetoUserList.ListCaltetoDBUser[lastIndex].ExtUserID;
                    caltetoUserList.ListCaltetoDBUser.RemoveAt(lastIndex);
                }
                if (!SendAndRead(caltetoUserList)) break;
            }
            return caltetoUserList.ListCaltetoDBUser;
        }

        /// <summary>
        /// Gets list of UserGropus from Calteto Database
        /// </summary>
        /// <returns>List of CaltetoDBGroup</returns>
        public List<CaltetoDBGroup> GetCaltetoUserGroups()
        {
            CaltetoDBGroupList groupList = new CaltetoDBGroupList();
            groupList.MaxCount = 1024;

            // With MaxCount at 1024 the size test always passes, so the loop ends on EOF, set by
            // CaltetoDBGroupList.SetXML, or on a request that cannot be sent.
            while (!groupList.EOF && groupList.MaxCount > 1)
            {
                if (groupList.ListCaltetoDBGroup.Count > 0)
                {
                    int lastIndex = groupList.ListCaltetoDBGroup.Count - 1;
                    groupList.StartingFromExtGroupID = groupList.ListCaltetoDBGroup[lastIndex].ExtGroupID.ToString();
                    groupList.ListCaltetoDBGroup.RemoveAt(lastIndex);
                }
                if (!SendAndRead(groupList)) break;
            }
            return groupList.ListCaltetoDBGroup;
        }        

        #endregion

        #region Calendars and Timezones
        public List<CaltetoDBCalendar> GetCalendars()
        {
            CaltetoDBCalendarList calendarList = new CaltetoDBCalendarList();
            // Page size 1032 for calendars; paging continues from the last CalendarID, turned into
            // text.
            calendarList.MaxCount = 1032;

            while (!calendarList.EOF && calendarList.MaxCount > 1)
            {
                if (calendarList.ListCaltetoDBCalendar.Count > 0)
                {
                    int lastIndex = calendarList.ListCaltetoDBCalendar.Count - 1;
                    calendarList.StartingFromCalendarID = calendarList.ListCaltetoDBCalendar[lastIndex].CalendarID.ToString();
                    calendarList.ListCaltetoDBCalendar.RemoveAt(lastIndex);
                }
                if (!SendAndRead(calendarList)) break;
            }
            return calendarList.ListCaltetoDBCalendar;
        }

        public List<CaltetoDBTimezoneTable> GetTimezoneTables()
        {
            var timezoneTableList = new CaltetoDBTimezoneTableList();
            timezoneTableList.MaxCount = 1024;

            while (!timezoneTableList.EOF && timezoneTableList.MaxCount > 1)
            {
                if (timezoneTableList.ListCaltetoDBTimezoneTable.Count > 0)
                {
                    int lastIndex = timezoneTableList.ListCaltetoDBTimezoneTable.Count - 1;
                    timezoneTableList.StartingFromTimezoneTableID = timezoneTableList.ListCaltetoDBTimezoneTable[lastIndex].TimezoneTableID.ToString();
                    timezoneTableList.ListCaltetoDBTimezoneTable.RemoveAt(lastIndex);
                }
                if (!SendAndRead(timezoneTableList)) break;
            }
            return timezoneTableList.ListCaltetoDBTimezoneTable;
        }

        #endregion

        #region Insert, Update, Delete user's rights

        //User table

        public string CaltetoDBUserInsert(CaltetoDBUser user)
        {
            var userInsert = new CaltetoDBUserInsert();
            userInsert.User = user;
            // The SendAndRead result is not checked, so after a failed send the returned code is
            // whatever CaltetoCode already held.
            SendAndRead(userInsert);
            return userInsert.CaltetoCode;
        }

        public string CaltetoDBUserUpdate(CaltetoDBUser user,CaltetoDBUser oldUser)
        {
            var userInsert = new CaltetoDBUserUpdate();
            userInsert.User = user;
            // Both the new and the previous user record are put on the request.
            userInsert.OldUser = oldUser;

            SendAndRead(userInsert);
            return userInsert.CaltetoCode;
        }

        public string CaltetoDBUserDelete(CaltetoDBUser user)
        {
            var userInsert = new CaltetoDBUserDelete();
            // Only the user's ExtUserID goes into the delete request.
            userInsert.ExtUserID = user.ExtUserID;
            SendAndRead(userInsert);
            return userInsert.CaltetoCode;
        }

        #endregion

        #region Encoders CaltetoDBUser

        public Key GetReadKey()
        {
            var readKey = new OrderReadKey();
            // Asks this encoder to read a key, with ROM code and locker data included; the
            // returned Key is whatever the reply set.
            readKey.EncoderID = "Encoder 1";
            readKey.ReturnROMCode = true;        
            readKey.ReturnLockerData = true;
            SendAndRead(readKey);
            return readKey.Key;
        }

        public void DeleteKey()
        {
            var message =

                "<RequestCall>" +
                "<RequestName>Encoder.DeleteKey</RequestName>" +
                "<Params>" +
                "<EncoderID>Encoder1</EncoderID>" +
                "</Params>" +
                "</RequestCall>";

            // Sends raw XML through a plain Msg via RequestQuery; the reply is read on the same
            // connection and nothing is returned to the caller.
            Msg msg = new Msg();
            msg.RequestQuery = message;
            SendAndRead(msg);
        }

        public void GetKeyData()
        {
            var gkd =

                "<RequestCall>" +
                "<RequestName>GetKeyData</RequestName>" +
                "<Params>" +
                "<KeyID>Adam</KeyID>" +
                "</Params>" +
                "</RequestCall>";

            // Same raw-request pattern as DeleteKey, with the reply discarded.
            Msg msg = new Msg();
            msg.RequestQuery = gkd;
            SendAndRead(msg);
        }

        public void DoorInsert()
        {
            var msgInsert =

                "<RequestCall>" +
                "<RequestName>CaltetoDBDoor.InsertOrUpdate</RequestName>" +
                "<Params>" +
                "<CaltetoDBDoor>" +
                "<ExtDoorID>DDDD34</ExtDoorID>" +
                "<Name>Główne Wejście</Name>" +
                "<CaltetoDB.MembershipList.Door_Zone>" +
                "<CaltetoDB.Membership.Door_Zone>" +
                "<ExtDoorID>DDDD34</ExtDoorID>" +
                "<ExtZoneID>4BA38CDE656383C4080008D53260493F</ExtZoneID>" +
                "</CaltetoDB.Membership.Door_Zone>" +
                "</CaltetoDB.MembershipList.Door_Zone>" +
                "</CaltetoDBDoor>" +
                "</Params>" +
                "</RequestCall>";

            // Sends a fixed insert-or-update request through a plain Msg; the outcome is not
            // reported.
            Msg msg = new Msg();
            msg.RequestQuery = msgInsert;

            SendAndRead(msg);
        }

        /// <summary>
        /// Update key for user by given id
        /// </summary>
        /// <param name="extUserID">User id</param>
        /// <returns>Calteto Code</returns>
        public string EncoderCaltetoDBUserUpdateCurrentKey(string extUserID, string encoderID)
        {
            // The request object carries the user and encoder IDs; its CaltetoCode comes from the
            // reply.
            var userSendKey = new UpdateCurrentKey(extUserID, encoderID);
            SendAndRead(userSendKey);
            return userSendKey.CaltetoCode;
        }

        /// <summary>
        /// Assign new smart card for user by given user id
        /// </summary>
        /// <param name="extUserID">User id</param>
        /// <returns>Calteto Code</returns>
        public string EncoderCaltetoDBUserAssignNewKey(string extUserID, string encoderID)
        {
            var assignNewCards = new AssignNewKey(extUserID, encoderID);
            SendAndRead(assignNewCards);
            return assignNewCards.CaltetoCode;
        }

        /// <summary>
        /// Cancel smart card for user by given user id
        /// </summary>
        /// <param name="extUserID">User id</param>
        /// <returns>Calteto Code</returns>
        public string CaltetoDBUserCancelKey(string extUserID)
        {
            // Only the user ID is needed to cancel; the result code comes from the reply.
            var cancelKey = new CancelKey(extUserID);
            SendAndRead(cancelKey);
            return cancelKey.CaltetoCode;
        }

        /// <summary>        
        /// Assign new mobileID card for user by given user id
        /// </summary>
        /// <param name="extUserID">User id</param>
        /// <returns>Calteto Code</returns>
        public string CaltetoDBUserAssignNewMobileKey(string extUserID)
        {
            var assignNewKey = new AssignNewMobileKey(extUserID);
            SendAndRead(assignNewKey);
            return assignNewKey.CaltetoCode;
        } 

        #endregion

        #region AuditTrail
        /// <summary>
        /// Gets audit trail messages from Calteto DB
        /// </summary>
        public  void CaltetoDBAuditFullRead()
        {                       
            var message = "<RequestCall>" +
                "<RequestName>CaltetoDBAuditTrail.Read</RequestName>" +
                "<Params>" +
                "<MaxCount>100</MaxCount>" +
                "<ShowDoorIDAs>1</ShowDoorIDAs>" +
                "<ShowUserIDAs>1</ShowUserIDAs>" +
                "<FilterExpression>(EventDateTime >= '2017-12-06T13:00:00')" +

                "</FilterExpression></Params>" +
                "</RequestCall>";

            // Fixed request for up to 100 entries filtered by event time; the reply is not kept.
            Msg msg = new Msg();
            msg.RequestQuery = message;
            SendAndRead(msg);                                    
        }

        public void GetCaltetoDBAuditEvents(int lastEventID = 0, string filterExpression = "", bool isRegularQuery = true)
        {           
            // Nothing is sent while the configuration is updating or FirstUpdate is set.
            if (!IsUpdatingConfiguration && !FirstUpdate)
            {                
                // Up to 2048 events from lastEventID onward, in ascending order and with local
                // times.
                var eventList = new CaltetoDBAuditTrail(2048);
                eventList.StartingFromEventID = lastEventID;
                eventList.FilterExpression = filterExpression;
                eventList.ShowDoorIDAs = 1;
                eventList.ShowUserIDAs = 0;
                eventList.DescendingOrder = false;
                eventList.ShowTimeInUTC = false;

                SendAndRead(eventList);

                if (eventList.EventsList.Count > 0)
                {
                    var args = new EventLogsArgs();
                    args.ListOfEvents = eventList.EventsList;

                    // Only regular polls move the stored starting ID; a one-off query passes false
                    // so it does not shift where polling resumes.
                    if (isRegularQuery)
                    {
                        this.lastEventID = args.LastEventID;
                    }
                    
                    // Listeners run on the calling thread before this method returns.
                    OnLogsUpdated(args);
                }                
            }
        }

        public string GetCaltetoEventCardNumber(int EventID)
        {
            string result = "";

            if (!IsUpdatingConfiguration && !FirstUpdate)
            {                
                // Reads one event starting at EventID, with user IDs shown in mode 2, and returns
                // its SubjectID; the result is empty when reads are paused or no event came back.
                var eventList = new CaltetoDBAuditTrail(1);
                eventList.StartingFromEventID = EventID;
                eventList.FilterExpression = "";
                eventList.ShowDoorIDAs = 1;
                eventList.ShowUserIDAs = 2;
                eventList.DescendingOrder = false;
                eventList.ShowTimeInUTC = false;

                SendAndRead(eventList);

                if (eventList.EventsList.Count > 0)
                {
                    result = eventList.EventsList[0].SubjectID;
                }
            }

            return result;
        }

        private void OnLogsUpdated(EventLogsArgs evArgs)
        {
            IsLogsUpdated?.Invoke(this, evArgs);
        }
        #endregion

        #region Orders

        /// <summary>
        /// Make order with choosen command
        /// </summary>
        /// <param name="request">command</param>
        /// <param name="name">Doors</param>
        /// <param name="doors">doors names or ids</param>
        private void CaltetoOrder(int request, bool name, List<string> doors)
        {
            // name decides whether the list holds door names or external door IDs; only that one
            // list is set on the order.
            if (!name)
            {
                SendAndRead(new Orders(request) { ExtDoorIDList = doors });
            }
            else
            {
                SendAndRead(new Orders(request) { DoorNameList = doors });
            }
        }

        /// <summary>
        /// Open doors
        /// </summary>
        /// <param name="name">Doors by name</param>
        /// <param name="doors">doors names or ids</param>
        public void CaltetoOpenDoors(bool name, List<string> doors)
        {
            // Order code 0; the methods below use codes 1 to 5 in turn.
            CaltetoOrder(0, name, doors);
        }

        /// <summary>
        /// Make doors in emergency open mode
        /// </summary>
        /// <param name="name">Doors by name</param>
        /// <param name="doors">doors names or ids</param>
        public void CaltetoEmergencyOpenDoors(bool name, List<string> doors)
        {
            CaltetoOrder(1, name, doors);
        }

        /// <summary>
        /// Make doors in emergency close mode
        /// </summary>
        /// <param name="name">Doors by name</param>
        /// <param name="doors">doors names or ids</param>
        public void CaltetoEmergencyCloseDoors(bool name, List<string> doors)
        {
            CaltetoOrder(2, name, doors);
        }

        /// <summary>
        /// Ends emergency mode for doors
        /// </summary>
        /// <param name="name">Doors by name</param>
        /// <param name="doors">doors names or ids</param>
        public void CaltetoEndOfEmergencyDoors(bool name, List<string> doors)
        {
            CaltetoOrder(3, name, doors);
        }

        /// <summary>
        /// Starts Office mode for doors
        /// </summary>
        /// <param name="name">Doors by name</param>
        /// <param name="doors">doors names or ids</param>
        public void CaltetoStartOfficeModeDoors(bool name, List<string> doors)
        {
            CaltetoOrder(4, name, doors);
        }

        /// <summary>
        /// Ends office mode for doors
        /// </summary>
        /// <param name="name">Doors by name</param>
        /// <param name="doors">doors names or ids</param>
        public void CaltetoEndOfficeModeDoors(bool name, List<string> doors)
        {
            CaltetoOrder(5, name, doors);
        }

        #endregion
    }
}
