/*
 * Manages a KaDe controller reached through a TCP/IP converter at IP, with Address picking the
 * controller behind that converter. Connect pings the converter and finds the asker in the parent
 * KaDe that has the same IP. It uses the asker's GetVersion call as a handshake, then refreshes
 * doors and detectors, saves any changes, sets the connected state and logs. The evPing and
 * firstLostConnection flags make the "no ping" and "connection lost" logs fire once per outage.
 * AllowAsk marks whether door states may be requested. Door commands only enqueue protocol frames
 * built from Address, the door number and Password.
 */
using Logs.Enum;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Xml.Serialization;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDeControllerConverterTCPIP : KaDeControler
    {
        /// <summary>
        /// Indique si oui ou non on peux demander au KaDe l'état des portes
        /// </summary>
        [XmlIgnore]
        public bool AllowAsk = false;

        /// <summary>
        /// Converter-side address of the controller, passed to GetVersion and to every KaDeProtocol
        /// command frame.
        /// </summary>
        public override int Address { get; set; }

        public KaDeControllerConverterTCPIP() { }

        public KaDeControllerConverterTCPIP(string name, string ip, int address, long parentId) : base(name, ip, parentId)
        {
            Address = address;
        }

        public KaDeControllerConverterTCPIP(DbController dbCont, long parentId, long contType) : base(dbCont, parentId, contType)
        {
            Address = dbCont.Address;
        }

        /// <summary>
        /// Connexion serveur Converter 
        /// </summary>
        public override bool Connect()
        {
            if (!IsConnected)
            {
                AllowAsk = false;
                Ping ping = new Ping();
                // One-second timeout; a failed ping skips the handshake and Connect returns false.
                PingReply pingReply = ping.Send(IP, 1000);
                if (pingReply.Status == IPStatus.Success)
                {
                    try
                    {
                        AppObject appObj = AppObjects.Instance.GetAppObjectById(ParentId);
                        if (appObj != null && appObj is KaDe)
                        {
                            // The asker is matched only by IP, so controllers behind the same
                            // converter share it; if none matches, OnCantConnect is called.
                            KaDeConverterTCPIPAsker contKa = (appObj as KaDe).KadeConverterTCPIPAskerList.Where(ka => ka.IP == IP).FirstOrDefault();
                            if (contKa != null && contKa.GetVersion(this, Address))
                            {
                                ActualiseDevicesLAN();

                                if (devicesChanged)
                                {
                                    AppObjects.Instance.Save();
                                    devicesChanged = false;
                                }

                                // Re-arming these flags lets the next ping failure and the next
                                // lost connection each log once.
                                evPing = true;
                                evConnectionError = true;
                                firstLostConnection = true;
                                Kernel.Instance.SetState(this, State.connected, true);

                                Kernel.Instance.AddLog(new DeviceLog(LogType.CONNECTION, this, Name, dictionary.Instance["Connected"], DateTime.Now, true));

                                //On set l'état par défaut des portes et détecteurs
                                SetDoorDefaultState();
                                SetDetectorDefaultState();

                                AllowAsk = true;
                                return true;
                            }

                            OnCantConnect();
                        }
                    }
                    catch (Exception e)
                    {
                        LogsTools.AddLogToFile("KaDeControllerConverterTCPIP.Connect : " + Name + " " + e.Message);
                        OnCantConnect();
                    }
                }
                else if (evPing)
                {
                    Kernel.Instance.AddLog(new DeviceLog(LogType.ERROR, this, Name, dictionary.Instance["No ping answer"] + ": " + IP, DateTime.Now, true));
                    evPing = false;
                }
            }

            return false;
        }

        public void ActualiseDevicesLAN()
        {
            AppObject appObj = AppObjects.Instance.GetAppObjectById(ParentId);
            if (appObj != null && appObj is KaDe)
            {
                KaDeConverterTCPIPAsker contKa = (appObj as KaDe).KadeConverterTCPIPAskerList.Where(ka => ka.IP == IP).FirstOrDefault();
                // Repeats the handshake before reading doors and detectors, so when called from
                // Connect the converter is queried twice.
                if (contKa != null && contKa.GetVersion(this, Address))
                {
                    //Actualisation portes
                    ActualiseDoors();
                    ActualiseDetectors();

                    if (devicesChanged)
                    {
                        AppObjects.Instance.Save();
                        devicesChanged = false;
                    }
                }
                // The 50 ms pause runs whenever the parent is a KaDe, even when the handshake
                // failed.
                Thread.Sleep(50);
            }
        }

        public override void Disconnect()
        {
            base.Disconnect();
            //Si firstLostConnection alors on simule la déconnexion
            if (firstLostConnection)
            {
                Kernel.Instance.AddLog(new DeviceLog(LogType.DISCONNECTED, this, Name, dictionary.Instance["ConnectionLost"], DateTime.Now, true));

                firstLostConnection = false;
            }

            AllowAsk = false;
        }

        #region CustomCommands

        internal override void ForceUnlock(int doorNb)
        {
            // Commands are queued rather than sent here; each frame carries the controller
            // Address, the door number and Password.
            commandQueue.Enqueue(KaDeProtocol.GetForceOpenDoor(Address, doorNb, Password));
        }

        internal override void ForceLock(int doorNb)
        {
            commandQueue.Enqueue(KaDeProtocol.GetForceCloseDoor(Address, doorNb, Password));
        }

        internal override void UnlockTemp(int doorNb)
        {
            commandQueue.Enqueue(KaDeProtocol.GetOpenDoor(Address, doorNb, Password));
        }

        internal override void ResetToNormal(int doorNb)
        {
            commandQueue.Enqueue(KaDeProtocol.GetForceRecoverDoor(Address, doorNb, Password));
        }
        #endregion
    }
}
