/*
 * Byte-sized codes for the command protocol: message direction, the item a command asks for or
 * returns, true or false results, and failure reasons. Several members are aliases that share the
 * numeric value of an earlier member, so the two names compare equal and cannot both appear as
 * switch cases.
 */
using System;

namespace Quasaren.Net.PlaybackServer.PlaybackServer_Common.Command
{
    [Serializable]
    public enum CommandType : byte
    {
        Null=0x00,
        Question = 0x01,
        Answer = 0x02,

        /// <summary>
        /// Command equals Question (1) and Response equals Answer (2).
        /// </summary>
        Command = Question,
        Response = Answer
    }

    [Serializable]
    public enum CommandParameters : byte
    {
        Null = 0,
        /// <summary>
        /// Members after Null count up from 1 in declaration order, so inserting a member shifts
        /// the numeric code of every member after it.
        /// </summary>
        Time,
        UserName,
        UserPassword,
        ErrorInfo,//string //ответ запрошенного параметра при ошибке
        LoginInfo,//ClinentInfo
        //other
        SetCamera,//Cameraid and IdServer
        SetStartStamp,//time start
        GetAcctualyPlayerStamp,
        AvailableDates,//byte[]
        DateDetail,//DateStamp, string Title
        OneFullFrame,
        FramesBySec,//Frames and sec
        FramesByCount,//Frames and count
        RecordInfo,//SQL
        Ping,
        Close,
        Message,
        FramesByCountReverse,
        ConnectionsLimitExceed,
        SetOverwriteReading,
        AviExportInit,
        OneFullFramePrev,
        AccessDenied,

        /// <summary>
        /// Each alias repeats an earlier value, e.g. GetNextFrame equals FramesByCount and
        /// GetPrevFrame equals FramesByCountReverse, so no new codes are added here.
        /// </summary>
        Login = LoginInfo,
        Password = UserPassword,
        Error = ErrorInfo,
        Share_Media_File = SetCamera,
        ShareMediaTimeStamp = SetStartStamp,
        GetAvailableDates = AvailableDates,
        SetShareMediaStream = DateDetail,
        GetFullNextFrame = OneFullFrame,
        GetFullPrevFrame = OneFullFramePrev,
        GetNextFrame = FramesByCount,
        GetPrevFrame = FramesByCountReverse,
        GetRecordInfo = RecordInfo,
        PingCommand = Ping,
        DisconectIntExt = Close,
        TextMessage = Message,
        LimitConnectionsExceeded = ConnectionsLimitExceed,
        NewController = SetOverwriteReading
    }

    public enum CommandValue
    {
        False = 0,
        True,
        GoToHell,

        /// <summary>
        /// Success reuses True (1) and Failed reuses False (0).
        /// </summary>
        Success = True,
        Failed = False
    }

    [Serializable]
    public enum ErrorItems
    {
        NoError = 0,
        FatalError,//не известная ошибка
        NoSetCamera,
        NoRecordAvailable,
        NoStreamAvailable,

        NoRecords = NoRecordAvailable
    }
}
