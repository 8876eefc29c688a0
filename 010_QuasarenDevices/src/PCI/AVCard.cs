/*
 * Abstract base for boards that carry several cameras. It keeps the camera list, exposes it as a
 * copied Channels list and by index, and supplies default answers for the IDeviceVideo members
 * that subclasses can override. Its watchdog pass asks each enabled camera that is not in the
 * Connect state to start live playback.
 */
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Enums.WatchDog;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using System;
using System.Collections.Generic;

namespace Quasaren.Devices.PCI
{
    /// <summary>
    /// Базовый класс для плат видеонаблюдения с комутативными входами
    /// DVR, CodecBox
    /// </summary>
    [Serializable]
    public abstract class AVCard : Device, IDeviceVideo
    {
        /// <summary>
        /// InitVar recreates this list if it is null. Cameras returns this same instance, so
        /// changes made through Cameras affect the card.
        /// </summary>
        protected List<ICamera> cameras = new List<ICamera>();

        public AVCard(Common.Base.QuasarenObject owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Прверить объект на использоание платы
        /// </summary>
        /// <param name="o">Повелимый обьект</param>
        /// <returns>Тру, если проверяемый обьект взаимодействует с видеоустройством платы</returns>
        public static bool IsAVCard(object o)
        {
            // Null and unrelated objects give false; any subclass of AVCard gives true.
            if (o is AVCard)
                return true;
            return false;
        }

        #region IDevice member

        /// <summary>
        /// Список каналов устройства (видеокамеры)
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override List<IChannel> Channels
        {
            get
            {
                // A new list is built on each read, so adding to it or removing from it leaves
                // cameras unchanged. The foreach casts each camera to IChannel.
                List<IChannel> res = new List<IChannel>();
                foreach (IChannel i in cameras)
                    res.Add(i);
                return res;
            }
        }

        /// <summary>
        /// Общая инициализация ресурсов камер
        /// </summary>
        /// <returns>Код выполнения операции</returns>
        public override ReturnCode InitDevice()
        {
            return ReturnCode.OK;
        }

        /// <summary>
        /// Инициализация общих внутренних переменных
        /// </summary>
        /// <returns>Код выполнения операции</returns>
        protected override ReturnCode InitVar()
        {
            if (cameras == null)
                cameras = new List<ICamera>();
            return base.InitVar();
        }
        #endregion

        #region AIDevice member

        /// <summary>
        /// Список инициализированных видеокамер
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<ICamera> Cameras
        {
            get { return cameras; }
        }

        /// <summary>
        /// Получения индекса запрашиваемой камеры
        /// </summary>
        /// <param name="cam">Объект камеры</param>
        /// <returns></returns>
        public int GetCameraIndex(ICamera cam)
        {
            // For interface-typed operands == compares references, so only the identical camera
            // object matches; returns -1 when it is not in the list.
            for (int i = 0; i < Cameras.Count; i++)
                if (cam == Cameras[i])
                    return i;

            return -1;
        }
        #endregion

        public override bool Enabled
        {
            get
            {
                // Reads always report true, while writes still reach the base. As a result, the
                // !Enabled check in WatchDogStart never stops a pass here unless a subclass
                // overrides this property.
                return true;
            }
            set
            {
                base.Enabled = value;
            }
        }

        #region IDeviceVideo Members


        public virtual void SetDisplayChannels(int count)
        {
        }
        
        public virtual int BoardId
        {
            get { return 0; }
        }

        public virtual bool UseSoftwareDecoder
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public bool VideoOnDemand { get; set; }

        public bool IsVODsupported
        {
            get { return false; }
        }

        #endregion

        public virtual void Reset()
        {
        }

        #region IWatchDogElement Member

        /// <summary>
        /// Запуск сторожевого таймера
        /// </summary>
        public override void WatchDogStart()
        {
            // Waits at most 2000 ms for the card's lock and skips the whole pass if it stays busy.
            // Because the return comes before the try, Exit is only called for a lock that was
            // actually taken.
            if (!System.Threading.Monitor.TryEnter(this, 2000))
                return;
            try
            {
                ReturnCode res = ReturnCode.OK;
                WatchDogStat = WatchDogStatusElement.Call;
                // An early return still runs the finally, which releases the lock and resets
                // WatchDogStat to None.
                if (!Enabled)
                    return;

                // Channels is a copy taken once, so the loop runs over the cameras present at its
                // start. The catch surrounds the whole loop, so an exception from one PlayLive
                // ends the pass for the cameras after it.
                foreach (ICamera i in Channels)
                {
                    if (i.State == ECameraState.Connect)
                        continue;
                    if (!i.Enabled)
                        continue;
                    res = i.PlayLive();
                }
            }
            catch {}
            finally
            {
                System.Threading.Monitor.Exit(this);
                WatchDogStat = WatchDogStatusElement.None;
            }
        }

        #endregion

    }
}
