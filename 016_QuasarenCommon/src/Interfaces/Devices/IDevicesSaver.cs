using Quasaren.Common.Enums;
using System.Collections.Generic;

namespace Quasaren.Common.Interfaces.Devices
{
    /// <summary>
    /// Wskazuje na handler do tworzenia kopii zapasowej
    /// </summary>
    public interface IDevicesSaver
    {
        /// <summary>
        /// Lista urz¹dzeñ IDevice
        /// </summary>
        List<IDevice> Devices { get; }

        /// <summary>
        /// Wyciaga listê wszystkich kamer z drzewa urz¹dzeñ
        /// </summary>
        /// <returns></returns>
        List<ICamera> GetCameraList();

        /// <summary>
        /// Dodaje urz¹dzenie do backup
        /// Druga czêœæ karty admin service
        /// </summary>
        /// <returns></returns>
        bool AddDevice(IDevice dev);

        /// <summary>
        /// Usuwa urz¹dzenie z backup
        /// </summary>
        /// <returns></returns>
        bool RemoveDevice(IDevice dev);

        /// <summary>
        /// Dodaje pojedyncz¹ kamerê dotychczas fizycznie 
        /// nie istniej¹c¹, przypisuj¹c do istniej¹cego urz¹dzenia
        /// </summary>
        /// <returns></returns>
        bool AddCamera(IDevice dev, Quasaren.Common.Interfaces.Devices.ICamera cam);

        /// <summary>
        /// Usuwa pojedyncz¹ kamerê dosowan¹ do istniej¹cego urz¹dzenia
        /// </summary>
        /// <returns></returns>
        bool RemoveCamera(IDevice dev, Quasaren.Common.Interfaces.Devices.ICamera cam);

        /// <summary>
        /// Usuwa wszystkie urz¹dzenia i kamery
        /// </summary>
        void Clean();


        /// <summary>
        /// Devices by position.
        /// </summary>
        IDevice this[int index] { get; }
        /// <summary>
        /// Camera by id, searched over all devices.
        /// </summary>
        ICamera GetCameraById(int id);
        
        /// <summary>
        /// Do wyszukiwania REC8 w np. Socionext
        /// </summary>
        /// <param name="address"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        ICamera GetCamera(string address, int channel);
        
        /// <summary>
        /// Device by address.
        /// </summary>
        IDevice GetDevice(string address);
    }
}
