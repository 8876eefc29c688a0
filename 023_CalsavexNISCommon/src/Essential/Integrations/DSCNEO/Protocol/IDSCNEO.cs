/*
 * Declares what a DSC NEO integration offers its communication layer. This includes event and
 * state intake, trouble handling, a time check and connection tracking. It also covers
 * configuration and info sends, user sync, and network and serial port settings.
 */
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Communication;
using System;
using System.IO.Ports;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public interface IDSCNEO
    {
        void checkTimeDif(DateTime time);
        bool needToSendDetailInfo { get; set; }
        void changeState(ChangeStatePackage package);
        void fireEvent(DSCEvent dscEvent);
        string IntegrationIdentificationNumber { get; set; }
        string IntegrationAccessCode { get; set; }
        byte GetAppSeq();
        void SendGeneralInfo();
        void SendUdpGeneralInfo();
        void SendEventReportingConfigurationWrite();
        void SetConnected();
        bool ShouldBeConnected();
        void SetLostConnection();
        bool getUserConfiguration();
        void updateUser(FrameDSCPanel frame);
        bool checkIfActive();
        int TcpPort { set; get; }
        string Ip { set; get; }
        int PollingPort { set; get; }
        int OutgoingPort { set; get; }
        int RsPort { set; get; }
        /// <summary>
        /// Parity and StopBits come from System.IO.Ports, the types SerialPort takes.
        /// </summary>
        Parity ParityRs { set; get; }
        StopBits StopBitsRS { set; get; }
        int BaudRate { set; get; }
        DscNeoCommunicationType CommunicationType { set; get; }
        void executeTrouble(TroubleStatusInfo info);
    }
}
