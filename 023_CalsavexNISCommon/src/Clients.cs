using System;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
    /// <summary>
    ///     Zawiera ustawienia klientów podłączonych do serwera, odbierane przez każdego klienta po połączeniu oraz ustawienia gniazda słuchającego przychodzących połączeń
    /// </summary>
    [Obsolete("Moved to Server.Core.Communication.Connections")]
    public class Clients : ConfigurationBase<Clients, ConfigurationFactory<Clients>>
    {
        /// <summary>
        /// Gets or sets Port na którym nasłuchiwane są połączenia od klienta
        /// </summary>
        public UInt16 ConfigurationPort { get; set; }

        /// <summary>
        ///     Pobiera lub ustawia specjalny tryb filtrowania zdarzeń na Pasku Ostatnich Zdarzeń.
        ///     Specjalny tryb włączony oznacza, że domyślnie wszystkie wyłączone urządzenia nie będą widoczne na Pasku.
        /// </summary>
        public bool AlarmBarFilterSpecialMode { get; set; }

    }
}
