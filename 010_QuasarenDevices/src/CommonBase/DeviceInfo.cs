using System;
using Quasaren.Common.Base;
using Quasaren.Common.Enums;

namespace Quasaren.Devices.CommonBase
{
    /// <summary>
    /// Данные об устройстве передавемоые методу Factory.Get.
    /// </summary>
    public class DeviceInfoForFactory
    {
        /// <summary>
        /// Инициализация данных.
        /// </summary>
        public DeviceInfoForFactory()
        {
        }

        /// <summary>
        /// IP-адрес устройства.
        /// </summary>
        public AddressIP Address;

        /// <summary>
        /// Тип устройства.
        /// </summary>
        public DeviceType TypeOfDevice;

        /// <summary>
        /// Данные для авторизации устройства.
        /// </summary>
        public DeviceAuthorization Authentication = new DeviceAuthorization();

        /// <summary>
        /// Ручное добавление устройства.
        /// </summary>
        public bool IsManual = false;

        /// <summary>
        /// Запустить исполнение устройства (камер).
        /// </summary>
        public bool IsRunChannels = false;
    }
    
    /// <summary>
    /// Carries a DeviceInfoForFactory in an event. Diff returns the same instance, not a copy, so
    /// handlers that change it change the sender's data.
    /// </summary>
    public class DeviceInfoForFactoryEventArgs : EventArgs
    {
        protected DeviceInfoForFactory diff;

        /// <summary>
        /// diff is stored as given, and null is accepted.
        /// </summary>
        public DeviceInfoForFactoryEventArgs(DeviceInfoForFactory diff)
        {
            this.diff = diff;
        }

        public DeviceInfoForFactory Diff
        {
            get { return diff; }
        }
    }

    /// <summary>
    /// Класс авторизации устройства.
    /// </summary>
    public class DeviceAuthorization
    {
        /// <summary>
        /// Логин.
        /// </summary>
        public string Login;

        /// <summary>
        /// Пароль.
        /// </summary>
        public string Password;

        /// <summary>
        /// Иницализирует данные для авторизации устройства и без установки его парамтеров.
        /// </summary>
        public DeviceAuthorization ()
        {
        }

        /// <summary>
        /// Иницализирует данные для авторизации устройства и устанавливает его парамтеры.
        /// </summary>
        public DeviceAuthorization (string login, string password)
        {
            // Both values are stored as passed, with no check for null or empty. The parameterless
            // constructor leaves both null.
            Login = login;
            Password = password;
        }
    }
    
}
