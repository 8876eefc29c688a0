/*
 * Client-side view of a DradeRa stream whose availability, state and panic flag come from the
 * stream list the device receives from the server, not from the stream itself. Playback is gated
 * on the server-reported state, and when the device releases unused streams, pausing or idling
 * stops live playback on a background task. Recording writes through an empty recorder, and the
 * recording flag is only stored. Stats get codec headers when playback starts without audio/video.
 */
using Quasaren.Common.Base;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Base.Events.Device;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.Common.Net;
using Quasaren.Devices.Camera;
using System;
using System.Drawing;
using System.Threading.Tasks;
using EFrameType = Quasaren.Common.Enums.FrameType;

namespace Quasaren.Devices.DradeRa
{
  [Serializable]
  public class QuasarenStreamOnClient : QuasarenStream
  {

    /// <summary>
    /// Server-reported camera state. It feeds TextState and blocks DoPlayLive unless it is Live.
    /// </summary>
    [NonSerialized]
    [System.Xml.Serialization.XmlIgnore]
    public ECameraState receivedState;

    public QuasarenStreamOnClient()
      : this(null, 0)
    {
    }
    [NonSerialized]
    [System.Xml.Serialization.XmlIgnore]
    private string textState = "";

    /// <summary>
    /// Reset to zero on every pause request.
    /// </summary>
    [NonSerialized]
    private int resumeReqCounter;
    [NonSerialized]
    private DateTime timePauseRequest = DateTime.MinValue;
    [NonSerialized]
    private DateTime timeResumeRequest = DateTime.MinValue;
    [NonSerialized]
    private bool isRec;

    public QuasarenStreamOnClient(DradeRa owner, int id)
      : base(owner, id)
    {
    }

    public new DradeRaClient Device
    {
      get { return (DradeRaClient)base.Device; }
    }

    protected override bool NeededFirstVideoFrame()
    {
      return false;
    }

    /// <summary>
    /// Checks run in order: a missing or disconnected device disables the stream, a division stream
    /// mirrors its main stream, and otherwise the server entry decides. An entry marked disabled,
    /// or still only Initialized, counts as disabled; no entry at all counts as enabled.
    /// </summary>
    public override bool Enabled
    {
      get
      {
        if (Device == null || !Device.IsConnected)
          return false;

        if (IsDivisionStream)
          return StreamMain.Enabled;

        var streamInfo = GetStreamInfo();
        if (streamInfo != null)
        {
          if (streamInfo.IsDisabled)
            return false;

          if (streamInfo.State == ECameraState.Initialized)
            return false;
        }
        return true;
      }
      set
      {
        base.Enabled = value;
      }
    }

    public override string TextState
    {
      get { return GetTextState(receivedState); }
      set
      {
        textState = value;
      }
    }

    /// <summary>
    /// Runs the periodic cleanup. When the device releases unused streams and nothing needs this
    /// one, a live or starting stream is stopped on a background task so the timer is not blocked.
    /// </summary>
    protected override void OnEvery5Second()
    {
      base.OnEvery5Second();

      if (!Device.ReleaseUnusedStreams)
        return;
      if (NeedRunning)
        return;
      if (State.IsLiveOrStarting())
        Task.Run(() => StopLive());
    }

    protected override void OnNewFrameInBuffer(CameraEventArgs e)
    {
      base.OnNewFrameInBuffer(e);
    }

    /// <summary>
    /// Uses an empty recorder, so nothing is written locally; it always reports success.
    /// </summary>
    protected override ReturnCode InitializeRecorder()
    {
      this.record = new FileSystem.Recorder.EmptyRecorder(this);

      return ReturnCode.Successful;
    }




    /// <summary>
    /// Stores the pause time and clears the resume counter before anything else. With
    /// ReleaseUnusedStreams the stream is stopped asynchronously and true is returned without
    /// waiting for the stop to finish.
    /// </summary>
    protected override bool PauseRtspAV(bool stop = false)
    {
      resumeReqCounter = 0;
      timePauseRequest = DateTime.Now;

      if (Device.ReleaseUnusedStreams)
      {
        Task.Run(() => StopLive());
        return true;
      }
      if (base.PauseRtspAV(stop))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Lost-stream detection runs only when stream pause is enabled in the global setup; otherwise
    /// the stream is never reported lost here.
    /// </summary>
    protected override bool DetectStreamLost()
    {
      if (Quasaren.Common.Root.Setup.EnableStreamPause)
        return base.DetectStreamLost();
      return false;
    }

    protected override bool ResumeRtspAV(bool stop = false)
    {
      timeResumeRequest = DateTime.Now;
      return base.ResumeRtspAV(stop);
    }

    /// <summary>
    /// Returns null when the device has no server list yet, which Enabled treats as enabled.
    /// </summary>
    private ServerStreamInfo GetStreamInfo()
    {
      var list = Device.StreamListFromServer;
      if (list != null)
      {
        return list.GetCameraInfo(this);
      }

      return null;
    }

    protected override bool IsStreamPauseSupport
    {
      get { return true; }
    }

    [System.Xml.Serialization.XmlIgnore]
    public override bool IsRecording
    {
      get { return isRec; }
      set { isRec = value; }
    }

    [System.Xml.Serialization.XmlIgnore]
    public override bool IsPanic
    {
      get { return Device.StreamListFromServer.IsPanic; }
    }

    /// <summary>
    /// Refuses with BadParameter unless the server reports Live, then asks the device to describe
    /// the stream at Path before the base playback starts.
    /// </summary>
    protected override ReturnCode DoPlayLive()
    {
      if (receivedState != ECameraState.Live)
        return ReturnCode.BadParameter;

      Device.SendAskStreamDescribe(Path);
      return base.DoPlayLive();
    }

    /// <summary>
    /// In stream disconnect mode, a stream that is not needed reports success without playing; in
    /// any other case the base playback runs.
    /// </summary>
    protected override ReturnCode PlayStream()
    {
      if (!DradeRaClient.StreamDisconnectMode || NeedRunning)
        return base.PlayStream();
      return ReturnCode.Successful;
    }


    /// <summary>
    /// An unwatched stream plays without audio/video. On success, empty stats are seeded from the
    /// known codecs: with a known VideoCodec and no VideoInfo, a video header with that codec and
    /// VideoResolution is set. Existing stats and Unknown codecs are left as they are.
    /// </summary>
    protected override bool Play()
    {
      if (!IsWatching)
      {
        bool r = PlayNoAV();
        if (r)
        {
          if (Stats.VideoInfo == null)
          {
            if (VideoCodec != EFrameType.Unknown)
            {
              var vitem = new HeadFrameVideo
              {
                FrameType = VideoCodec,
                Resolution = VideoResolution
              };
              Stats.VideoInfo = vitem;
            }
          }

          if (Stats.AudioInfo == null)
          {
            if (AudioCodec != EFrameType.Unknown)
            {
              var vitem = new HeadFrameAudio
              {
                FrameType = AudioCodec
              };
              Stats.AudioInfo = vitem;
            }
          }

        }
        return r;
      }
      return base.Play();
    }

    #region RecState

    protected override void OnLiveLost()
    {
      base.OnLiveLost();
    }

    /// <summary>
    /// An unwatched stream that is not itself a division stream takes its image from its division
    /// stream. The Equals check stops it from delegating to itself.
    /// </summary>
    public override Image GetImage(ImageSize imageSize, Group currentGroup, out IDataItem itemRef)
    {
      if (!IsDivisionStream && !IsWatching && !Equals(this, StreamDivision))
        return ((QuasarenStream)StreamDivision).GetImage(imageSize, currentGroup, out itemRef);
      return base.GetImage(imageSize, currentGroup, out itemRef);
    }
    #endregion
    /// <summary>
    /// Copies the aspect ratio only when parameters exist, so a null update keeps the previous
    /// ratio.
    /// </summary>
    protected override void OnStreamParamsChanged()
    {
      if (StreamParams != null)
        base.VideoAspectRatio = StreamParams.VideoAspectRatio;
    }





    #region Stream API's

    /// <summary>
    /// Sends the alarm activation to the device, naming this stream.
    /// </summary>
    public override void ActivateAlarm()
    {
      Device.SendAlarmActivate(this);
    }


    /// <summary>
    /// The command is dropped and the base gets null; CloseInit does the same.
    /// </summary>
    public override string OpenInit(ICmd cmd)
    {
      return base.OpenInit(null);
    }

    public override string CloseInit(ICmd cmd)
    {
      return base.CloseInit(null);
    }

    #endregion Stream API's

  }

  /// <summary>
  /// Lifecycle states of a download, from Init through Waiting and Downloading to Error, Success,
  /// Canceled or Paused.
  /// </summary>
  public enum DownloadState
  {
    Init,
    Waiting,
    Downloading,
    Error,
    Success,
    Canceled,
    Paused
  }
}
