/*
 * Runs a UDP session with the server on three background threads. A sender takes one queued
 * request frame at a time and briefly waits for its reply. A listener sorts incoming datagrams
 * into heartbeats, notifications and replies to the last sent frame. An unboxing thread files
 * decoded replies into ServerParameters or CollectionElementsStates. The handshake runs in order:
 * StartThread queues a ConnectionRequest, a 0x81 reply creates the SessionLayer and queues
 * authentication, and a 0x84 reply marks the session established and starts the heartbeat timer,
 * the inventory download and the state polling. ServerParameters is shared between threads and
 * guarded by locking the list itself.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NorroTor.Enums;
using NorroTor.Interfaces;
using NorroTor.Messages;
using Utilities;
using static System.Threading.Tasks.Task;

#endregion

// ReSharper disable AccessToDisposedClosure

namespace NorroTor;

public class AmbientUdpComEngine : AmbientUdpBaseCom
{
    /// <summary>
    /// Holds requests added while the session is not established; SendFrame moves them into
    /// _collectionRequest only once IsEstablished is true.
    /// </summary>
    private readonly BlockingCollection<AmbientBuilidFrame> _boxForRequest = new();
    private bool _isEstablished;
    /// <summary>
    /// Cleared by the sender before each send and set by the listener when a matching reply is
    /// recognized, which ends the sender's wait early.
    /// </summary>
    private bool _isRespons;
    /// <summary>
    /// The frame that replies are matched against, so only one request counts as outstanding at a
    /// time.
    /// </summary>
    private AmbientBuilidFrame _lastSendFrame;
    private Thread _threadSender;
    private Thread _threadListening;
    private Thread _threadUnboxingCollectionRespons;
    private BlockingCollection<AmbientBuilidFrame> _collectionRequest;
    private ResponseTools _responseTools;
    /// <summary>
    /// Seconds since the last heartbeat: TimerForHearbyte increments it each second and Listening
    /// resets it to 0 on every heartbeat.
    /// </summary>
    private int _timeCounter;

    public AmbientUdpComEngine(string ip, int port, string login, string haslo, string security = "")
        : base(ip, port, login, haslo, security)
    {
        Connect();
        _responseTools = new ResponseTools();
        _collectionRequest = new BlockingCollection<AmbientBuilidFrame>();
        CollectionRespons = new BlockingCollection<AmbientBuilidFrame>();
        CollectionElementsStates = new BlockingCollection<AmbientBuilidFrame>();
        CollectionNotificationData = new BlockingCollection<byte[]>();
        ServerParameters = new List<AmbientBuilidFrame>();
    }

    public BlockingCollection<AmbientBuilidFrame> CollectionRespons { get; }
    public BlockingCollection<byte[]> CollectionNotificationData { get; }
    public BlockingCollection<AmbientBuilidFrame> CollectionElementsStates { get; }
    public List<AmbientBuilidFrame> ServerParameters { get; private set; }
    public Task<bool> IsAllElements { get; private set; }

    public bool IsEstablished
    {
        get => _isEstablished;
        // Setting false raises OnDisconnect each time, even if the session was already down;
        // setting true raises nothing.
        set
        {
            _isEstablished = value;
            if (!value)
                OnDisconnect?.Invoke(this, EventArgs.Empty);
        }
    }

    public event EventHandler OnDisconnect;

    protected override byte[] GetMssgBuilidFrame<T>(T request)
    {
        return request is AmbientBuilidFrame ambientBuilidFrame ? ambientBuilidFrame.BuilidFrame() : null;
    }

    /// <summary>
    /// Does nothing unless IsConnected. Each thread is created only while its field is null, so
    /// repeated calls start no duplicates, but every call made before establishment queues another
    /// ConnectionRequest.
    /// </summary>
    public void StartThread()
    {
        if (IsConnected)
        {
            if (!IsEstablished) _collectionRequest.Add(new ConnectionRequest());
            if (_threadListening == null)
            {
                _threadListening = new Thread(Listening) { Name = "AmbientListeningThread" };
                _threadListening.Start();
            }

            if (_threadSender == null)
            {
                _threadSender = new Thread(SendFrame) { Name = "AmbientSenderThread" };
                _threadSender.Start();
            }

            if (_threadUnboxingCollectionRespons == null)
            {
                _threadUnboxingCollectionRespons = new Thread(UnboxingCollectionRespons) { Name = "AmbientUnboxingThread" };
                _threadUnboxingCollectionRespons.Start();
            }
        }
    }

    /// <summary>
    /// Stops the loops only by clearing the thread fields, which each loop checks between
    /// iterations; the listener can stay blocked in Receive until one more datagram arrives.
    /// </summary>
    public void StopThread()
    {
        if (_threadSender != null)
        {
            _threadSender = null;
            _threadListening = null;
            _threadUnboxingCollectionRespons = null;
        }
    }

    protected override void SendFrame()
    {
        if (!IsConnected) return;

        while (IsConnected && _threadSender != null)
        {
            // Held requests are moved only after establishment, so nothing but handshake frames
            // goes out before the session exists.
            if (_boxForRequest.Count > 0 && IsEstablished)
                foreach (var request in _boxForRequest)
                {
                    _collectionRequest.Add(request);
                    _boxForRequest.Take();
                }

            try
            {
                // The 200 ms timeout lets the loop recheck IsConnected and _threadSender while the
                // queue is idle.
                _collectionRequest.TryTake(out var bo, 200);
                if (bo != null)
                {
                    _isRespons = false;
                    var bb = GetMssgBuilidFrame(bo);
                    // Set before Send so that a reply arriving at once is matched against this
                    // frame and not the previous one.
                    _lastSendFrame = bo;
                    UdpClient.Send(bb, bb.Length);
                    // Waits about 50 ms at most; the result is ignored, so the next frame goes out
                    // whether or not a reply came.
                    if (!_isRespons) WaitUntilIsRespons();
                }
            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile(e.ToString());
            }
        }
    }

    /// <summary>
    /// Busy-spins until the listener sets _isRespons or a task that sleeps 50 ms finishes, then
    /// returns true either way.
    /// </summary>
    private bool WaitUntilIsRespons()
    {
        var action = Run(() => { Thread.Sleep(50); });
        do
        {
        } while (!_isRespons && !action.IsCompleted);

        action.Dispose();

        return true;
    }

    protected override void Listening()
    {
        while (IsConnected && _threadListening != null)
            try
            {
                var response = UdpClient.Receive(ref ipEndPoint);
                // Notification datagrams skip request matching: heartbeats only reset the timeout
                // counter, and all others are queued raw for consumers of
                // CollectionNotificationData.
                if (_responseTools.IsNotificationData(response))
                {
                    if (_responseTools.IsHeartbeat(response))
                        _timeCounter = 0;
                    else
                        CollectionNotificationData.TryAdd(response);
                }
                else if (_responseTools.CheckRequestEqualResponse(response, _lastSendFrame))
                {
                    // Only replies that match _lastSendFrame reach RecognizeRespons.
                    _isRespons = RecognizeRespons(response);
                }
            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile(e.ToString());
            }
    }

    /// <summary>
    /// Ticks once per second while established, and counter is a ref to _timeCounter, so resets
    /// made by Listening are seen. After 15 consecutive ticks without a heartbeat it sets
    /// IsEstablished false, which raises OnDisconnect and ends the loop. For example, a heartbeat
    /// at tick 10 resets the count, so the drop comes no earlier than tick 25.
    /// </summary>
    private Task TimerForHearbyte(ref int counter)
    {
        var time = 15;
        do
        {
            Thread.Sleep(1000);
            counter++;
            if (counter == time) IsEstablished = false;
        } while (IsEstablished);

        return CompletedTask;
    }

    private bool RecognizeRespons(byte[] data)
    {
        // Byte 4 of the reply selects the handling; the method returns true for every code, so any
        // matched reply ends the sender's wait.
        switch (data[4])
        {
            // Data reply: the sent frame decodes its own payload and, if decoding succeeds, is
            // queued for the unboxing thread.
            case 0x00:
                if (_lastSendFrame.DecodeResponseFrame(data)) CollectionRespons.TryAdd(_lastSendFrame);
                break;
            // Connection reply: it supplies the session id, then authentication is queued with
            // empty LoginData when the server reports no authentication, or with the configured
            // credentials otherwise.
            case 0x81:
                var response = new ConnectionResponse(data);
                if (response.DecodeResponseFrame(data)) SessionLayer = new SessionLayer(response.SessionID);
                if (response.AuthenticationLevel == AuthenticationType.NoAuthentication)
                {
                    AuthenticationConnection authenticationConnection = new(new LoginData()) { SessionLayer = SessionLayer };
                    _collectionRequest.Add(authenticationConnection);
                }
                else
                {
                    AuthenticationConnection authenticationConnection = new(LoginData) { SessionLayer = SessionLayer };
                    _collectionRequest.Add(authenticationConnection);
                }

                break;
            // Authentication accepted. IsEstablished must be set first, because the timer and
            // polling loops run only while it is true and AddRequest queues straight for sending
            // only when it is true. IsAllElements is assigned before AskAboutState starts because
            // AskAboutState reads its Result.
            case 0x84:
                IsEstablished = true;
                Run(async () => { await TimerForHearbyte(ref _timeCounter); });
                IsAllElements = Run(async () => await GetInfoAllElementsInServer());
                Run(async () => await AskAboutState());
                break;
            case 0x82:
                // Finish reply: ends the session and raises OnDisconnect.
                IsEstablished = false;
                break;
            case 0x83:
            default:
                break;
        }

        return true;
    }

    /// <summary>
    /// Stamps the frame with the current session, then queues it for sending if established or
    /// holds it in the box otherwise; the TryAdd result is ignored.
    /// </summary>
    public void AddRequest(AmbientBuilidFrame ambientBuilidFrame)
    {
        if (ambientBuilidFrame == null) return;
        if (ambientBuilidFrame.SessionLayer != SessionLayer && SessionLayer != null)
            ambientBuilidFrame.SessionLayer = SessionLayer;

        if (IsEstablished)
            _collectionRequest.TryAdd(ambientBuilidFrame, 10);
        else
            _boxForRequest.TryAdd(ambientBuilidFrame, 10);
    }

    /// <summary>
    /// Polls every 200 ms. Inventory replies are merged into ServerParameters under its lock, state
    /// replies are forwarded to CollectionElementsStates, and all other types are dropped.
    /// </summary>
    private void UnboxingCollectionRespons()
    {
        while (IsConnected && _threadUnboxingCollectionRespons != null)
            if (CollectionRespons.TryTake(out var respons, 200))
            {
                if (respons is IAmbientElementsCount || respons is IAmbientListParametersElem<string>
                                                     || respons is IAmbientListParametersElem<uint> || respons is IAmbientInfoElem ||
                                                     respons is IAmbientIndexElm)
                    lock (ServerParameters) AddParamToServerParameters(respons);
                else if (respons is IAmbientStateElem)
                    CollectionElementsStates.TryAdd(respons, 100);
            }
    }

    /// <summary>
    /// Merges a reply into the entries of the same runtime type. A list page with StartOffcet 0
    /// replaces the stored list, a page whose offset equals the stored count is appended, and any
    /// other page is discarded. Info and index replies replace the entry with the same Id or
    /// IndexElem, and other frames such as counts replace their entry. If nothing was replaced, the
    /// reply is appended. Example: with 10 stored names, a page at offset 10 with 5 names grows the
    /// list to 15, while a page at offset 7 is dropped.
    /// </summary>
    private void AddParamToServerParameters(AmbientBuilidFrame respons)
    {
        var wasAdd = false;
        if (ServerParameters.Count == 0)
        {
            ServerParameters.Add(respons);
            return;
        }

        for (var i = 0; i < ServerParameters.Count; i++)
        {
            // Only entries of the same concrete type are considered.
            if (respons.GetType() != ServerParameters[i].GetType()) continue;

            if (respons is IAmbientListParametersElem<string> param
                && ServerParameters[i] is IAmbientListParametersElem<string> param2)
            {
                if (param is { StartOffcet: 0 })
                {
                    ServerParameters[i] = respons;
                    wasAdd = true;
                    continue;
                }

                if (param != null && param.StartOffcet != 0
                                  && (long?)param.StartOffcet == param2?.Parameters.Count)
                {
                    param2.Parameters.AddRange(param.Parameters);
                    wasAdd = true;
                    continue;
                }

                // The offset matches neither a fresh list nor the stored count; wasAdd stops the
                // page from being appended as a separate entry.
                wasAdd = true;
                break;
            }

            if (respons is IAmbientListParametersElem<uint> parameters
                && ServerParameters[i] is IAmbientListParametersElem<uint> parameters2)
            {
                if (parameters is { StartOffcet: 0 })
                {
                    ServerParameters[i] = respons;
                    wasAdd = true;
                    continue;
                }

                if (parameters != null && parameters.StartOffcet != 0
                                       && (long?)parameters.StartOffcet == parameters2?.Parameters.Count)
                {
                    parameters2.Parameters.AddRange(parameters.Parameters);
                    wasAdd = true;
                    continue;
                }

                wasAdd = true;
                break;
            }

            if (respons is IAmbientInfoElem elem && ServerParameters[i] is IAmbientInfoElem elemServer)
            {
                // A different Id keeps the search going, so an unseen Id ends up appended.
                if (elem.Id != elemServer.Id)
                    continue;
                ServerParameters[i] = respons;
                wasAdd = true;
                continue;
            }

            if (respons is IAmbientIndexElm indexElm && ServerParameters[i] is IAmbientIndexElm indexElmServer)
            {
                if (indexElm.IndexElem != indexElmServer.IndexElem)
                    continue;
                ServerParameters[i] = respons;
                wasAdd = true;
                continue;
            }

            // Same-type frames of any other kind, such as counts, keep only the latest copy.
            ServerParameters[i] = respons;
            wasAdd = true;
        }

        if (!wasAdd)
            ServerParameters.Add(respons);
    }

    /// <summary>
    /// Downloads the inventory category by category on one pool task and blocks the caller for up
    /// to 60 s. It returns a completed task holding true only if every download finished within
    /// that time. The order matters: the audio info and index steps look up AudioInsCount and
    /// AudioInsIds that the earlier calls stored.
    /// </summary>
    public Task<bool> GetInfoAllElementsInServer()
    {
        var result = false;
        try
        {
            var taskDoW = Run(() =>
            {
                GetCountAndCompleteParameterString<DevicesCount, DevicesNames>(new DevicesCount(),
                    new DevicesNames());
                GetCountAndCompleteParameterUint<DevicesCount, DevicesIds>(new DevicesCount(),
                    new DevicesIds());
                GetCountAndCompleteParameterUint<DevicesCount, DevicesParents>(new DevicesCount(), new DevicesParents());
                GetCountAndCompleteParameterString<ZonesCount, ZonesNames>(new ZonesCount(), new ZonesNames());
                GetCountAndCompleteParameterUint<ZonesCount, ZonesIds>(new ZonesCount(), new ZonesIds());
                GetCountAndCompleteParameterUint<ZonesCount, ZonesParents>(new ZonesCount(), new ZonesParents());
                GetCountAndCompleteParameterString<ControlInsCount, ControlInsNames>(new ControlInsCount(),
                    new ControlInsNames());
                GetCountAndCompleteParameterUint<ControlInsCount, ControlInsIds>(new ControlInsCount(),
                    new ControlInsIds());
                GetCountAndCompleteParameterUint<ControlInsCount, ControlInsParents>(new ControlInsCount(),
                    new ControlInsParents());
                GetCountAndCompleteParameterString<ControlOutsCount, ControlOutsNames>(new ControlOutsCount(),
                    new ControlOutsNames());
                GetCountAndCompleteParameterUint<ControlOutsCount, ControlOutsIds>(new ControlOutsCount(),
                    new ControlOutsIds());
                GetCountAndCompleteParameterUint<ControlOutsCount, ControlOutsParents>(new ControlOutsCount(),
                    new ControlOutsParents());

                GetCountAndCompleteParameterString<VirtualInsCount, VirtualInsNames>(new VirtualInsCount(),
                    new VirtualInsNames());
                GetCountAndCompleteParameterUint<VirtualInsCount, VirtualInsIds>(new VirtualInsCount(),
                    new VirtualInsIds());
                GetCountAndCompleteParameterString<VirtualOutsCount, VirtualOutsNames>(new VirtualOutsCount(),
                    new VirtualOutsNames());
                GetCountAndCompleteParameterUint<VirtualOutsCount, VirtualOutsIds>(new VirtualOutsCount(),
                    new VirtualOutsIds());

                GetCountAndCompleteParameterString<AudioInsCount, AudioInsNames>(new AudioInsCount(),
                    new AudioInsNames());
                GetCountAndCompleteParameterUint<AudioInsCount, AudioInsIds>(new AudioInsCount(), new AudioInsIds());
                GetCountAndCompleteParameterUint<AudioInsCount, AudioInsParents>(new AudioInsCount(),
                    new AudioInsParents());
                GetCompleteParameterInfo<AudioInsCount, AudioInsIds, AudioInInfo>(new AudioInsCount(),
                    new AudioInsIds(), new AudioInInfo());
                GetCompleteParameterIndex<AudioInsCount, AudioType>(new AudioInsCount(), new AudioType());
            });
            var timeout = TimeSpan.FromMilliseconds(60000);
            if (!taskDoW.Wait(timeout))
            {
                result = false;
            }
            else
            {
                result = true;
            }

            taskDoW.Dispose();
        }
        catch (Exception e)
        {
            LogsTools.AddLogToFile(e.ToString());
            result = false;
        }

        return FromResult(result);
    }

    /// <summary>
    /// Sends the count and the first list page every 200 ms until both are stored. It then asks for
    /// pages starting at the number of names already held until the stored list length equals the
    /// count. Example: with a count of 25 and a first page of 10, it asks for offset 10, then
    /// offset 20 if that page also brought 10.
    /// </summary>
    private void GetCountAndCompleteParameterString<T1, T2>(T1 count, T2 parameters)
        where T1 : AmbientBuilidFrame, IAmbientElementsCount
        where T2 : AmbientBuilidFrame, IAmbientListParametersElem<string>, new()
    {
        T1 countServer;
        T2 parametersServer;
        do
        {
            AddRequest(count);
            AddRequest(parameters);
            Thread.Sleep(200);
            countServer = (T1)FindServerParameter(x => x is T1);
            parametersServer = (T2)FindServerParameter(x => x is T2);
        } while (countServer == null || parametersServer == null);

        while (countServer.Count != parametersServer.Parameters.Count)
        {
            // Using the held count as the offset makes AddParamToServerParameters append the page.
            parametersServer = new T2 { StartOffcet = (uint)parametersServer?.Parameters.Count };
            AddRequest(parametersServer);
            Thread.Sleep(200);
            parametersServer = (T2)FindServerParameter(x => x is T2);
        }
    }

    /// <summary>
    /// Same paging as the string version, for lists of uint values.
    /// </summary>
    private void GetCountAndCompleteParameterUint<T1, T2>(T1 count, T2 parameters)
        where T1 : AmbientBuilidFrame, IAmbientElementsCount
        where T2 : AmbientBuilidFrame, IAmbientListParametersElem<uint>, new()
    {
        T1 countServer;
        T2 parametersServer;
        do
        {
            AddRequest(count);
            AddRequest(parameters);
            Thread.Sleep(200);
            countServer = (T1)FindServerParameter(x => x is T1);
            parametersServer = (T2)FindServerParameter(x => x is T2);
        } while (countServer == null || parametersServer == null);

        while (countServer.Count != parametersServer.Parameters.Count)
        {
            parametersServer = new T2 { StartOffcet = (uint)parametersServer?.Parameters.Count };
            AddRequest(parametersServer);
            Thread.Sleep(200);
            parametersServer = (T2)FindServerParameter(x => x is T2);
        }
    }

    /// <summary>
    /// Expects the count and the id list to be stored already. Each round it requests one info
    /// frame per id, then waits 200 ms, until the number of stored info frames equals the count;
    /// every id is requested again each round.
    /// </summary>
    private void GetCompleteParameterInfo<T1, T2, T3>(T1 count, T2 parameters, T3 getInfo)
        where T1 : AmbientBuilidFrame, IAmbientElementsCount
        where T2 : AmbientBuilidFrame, IAmbientListParametersElem<uint>, new()
        where T3 : AmbientBuilidFrame, IAmbientInfoElem, new()
    {
        var countServer = (T1)FindServerParameter(x => x is T1);
        var parametersServer = (T2)FindServerParameter(x => x is T2);
        var getInfoList = FindAllServerParameters(x => x is T3);
        while (countServer.Count != getInfoList.Count)
        {
            foreach (var param in parametersServer.Parameters)
            {
                var newGet = new T3 { Id = param };
                AddRequest(newGet);
            }

            Thread.Sleep(200);
            getInfoList = FindAllServerParameters(x => x is T3);
        }
    }

    /// <summary>
    /// Requests indexes 1 through Count each round until one reply per index is stored, so the
    /// indexes are one-based.
    /// </summary>
    private void GetCompleteParameterIndex<T1, T2>(T1 count, T2 parameters)
        where T1 : AmbientBuilidFrame, IAmbientElementsCount
        where T2 : AmbientBuilidFrame, IAmbientIndexElm, new()
    {
        var countServer = (T1)FindServerParameter(x => x is T1);
        var parametersList = FindAllServerParameters(x => x is T2);
        while (countServer.Count != parametersList.Count)
        {
            for (var i = 1; i <= countServer.Count; i++)
            {
                var newGet = new T2 { IndexElem = i };
                AddRequest(newGet);
            }

            Thread.Sleep(200);
            parametersList = FindAllServerParameters(x => x is T2);
        }
    }

    private AmbientBuilidFrame FindServerParameter(Predicate<AmbientBuilidFrame> match)
    {
        // Locks the list so the unboxing thread cannot change it during the search; FindAll
        // returns a new list the caller can use without the lock.
        lock (ServerParameters)
            return ServerParameters.Find(match);
    }

    private List<AmbientBuilidFrame> FindAllServerParameters(Predicate<AmbientBuilidFrame> match)
    {
        lock (ServerParameters)
            return ServerParameters.FindAll(match);
    }

    /// <summary>
    /// Blocks until the inventory task finishes. If it succeeded, it queues state requests for
    /// every zone, control input and control output id every 5 s while the session stays
    /// established. Every path returns false.
    /// </summary>
    private Task<bool> AskAboutState()
    {
        if (IsAllElements.Result)
            while (IsEstablished)
            {
                if (FindServerParameter(x => x is ZonesIds) is ZonesIds zonesIds)
                    foreach (var zonezone in zonesIds.Parameters)
                        AddRequest(new ZoneState(zonezone));
                if (FindServerParameter(x => x is ControlInsIds) is ControlInsIds controlInsIds)
                    foreach (var controlInsState in controlInsIds.Parameters)
                        AddRequest(new ControlInputState(controlInsState));
                if (FindServerParameter(x => x is ControlOutsIds) is ControlOutsIds controlOutsIds)
                    foreach (var controlOutsId in controlOutsIds.Parameters)
                        AddRequest(new ControlOutputState(controlOutsId));

                Thread.Sleep(5000);
            }
        else
            return FromResult(false);

        return FromResult(false);
    }
}
