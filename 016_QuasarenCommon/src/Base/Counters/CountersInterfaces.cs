using System.Collections.Generic;

namespace Quasaren.Common.Base.Counters
{
    /// <summary>
    /// The action counters of a server (see InputOutputCommon.Counters.ActionCountersEngine).
    /// </summary>
    public interface IActionCountersEngine
    {
        void Save();
    }

    /// <summary>
    /// Shows counter texts on the video of the listed cameras; the mark tells the texts of
    /// different counters apart.
    /// </summary>
    public interface IActionCounterDisplayEngine
    {
        void DisplayCounters(List<int> CameraIdList, string TextToDisplay, string identificationMark);
        void DisplayCounterValueFromServer(List<int> CameraIdList, string TextToDisplay, string identificationMark);
    }

    /// <summary>
    /// Takes the counter lists and values a client receives from a server at ip.
    /// </summary>
    public interface IServerClientCommunication
    {
        void ResiveListFromServer(object answer, string ip);
        void ResiveValueFromServer(object o, string ip);
    }
}
