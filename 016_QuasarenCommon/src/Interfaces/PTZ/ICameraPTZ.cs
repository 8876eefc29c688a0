using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.PTZ;
using System;

namespace Quasaren.Common.Interfaces.PTZ
{
    public interface ICameraPTZ
    {
        bool EnabledPtz { get; set; }
        PTZprotocolType PtzProtocol { get; set; }
        /// <summary>
        /// A Byte limits the PTZ id and keyboard speed to 0-255.
        /// </summary>
        Byte PtzId { get; set; }
        Byte PtzKeyboardSpeed { get; set; }
        /// <summary>
        /// The user defaults to null when left out, so implementations must handle calls that give
        /// no user.
        /// </summary>
        bool PTZSpeed(int x, int y, int z,int a, bool turbo, User user = null);
        bool PTZStop(User user = null);
        bool PTZFunction(PTZcameraFunction function, int num, User user = null);
        bool IsFisheye { get; }
        DateTime PtzLastTimeStamp { get; set; }

        // NOWE DANE dla poprawnego wykonywania polecen PTZ
        // pomagam sobie zmienna, ktora mowie o ostatnim (jak wykonam ostatnia komende z najwyzszym priorytetem)
        // i sprawdzam, gdy jest komenda z nizszym priorytetem lub taka sama, czy mam zapakowac do bufora,
        // czy przerwac bufferowaie i wykonac
        int  PtzLastPriority { get; set; }  // ostatni priorytet komendy
        int  PtzLastId { get; set; }        // ostatnia komenda poruszenia kamery
        string StatusPTZ { get; set; }      // avaible, busy, busyByOwn tylko wtedy, gdy nasz uzytkownik cos robi - musimy emitowac znak jakos inaczej

    }
}
