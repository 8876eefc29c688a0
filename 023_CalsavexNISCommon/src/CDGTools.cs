using Calsavex.NIS.Common.CDG;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Вспомогательные методы для датчиков
    /// </summary>
    public class CDGTools
    {
        /// <summary>
        /// Метод, переводящий идентификатор типа датчика в имя
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string getDetectorType(int type)
        {
            // Codes 160, 161, 164, 165 and 166 must match the detector classes chosen in
            // CDGUSBConfigurationUpdater; any other code gives "Unknown".
            string val = "";
            switch (type)
            {
                case 160:
                    val = "PSG-6000";
                    break;
                case 161:
                    val = "PSG-6100";
                    break;
                case 164:
                    val = "MSG-6001";
                    break;
                case 165:
                    val = "MSG-6002";
                    break;
                case 166:
                    val = "MSG-6003";
                    break;
                default:
                    val = "Unknown";
                    break;
            }
            return val;
        }
        /// <summary>
        /// Метод, создающий класс, хранящий в себе предыдущее состояние датчика и состояние его повреждений
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static DeviceTrouble.BaseTroubleCache GenerateTroubleCache(ICDGPossibleDamage device)
        {
            var possibleDamages = generatePossibleFaultDescription(device).ToArray<string>();
            return new DeviceTrouble.DeclaredTroubleCache(device.Id, possibleDamages);
        }
        /// <summary>
        /// Метод, сообщающий о существующих типах отказов
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        private static IEnumerable<String> generatePossibleFaultDescription(ICDGPossibleDamage device)
        {
            return device.PossibleDamages.Select(xx => xx.DamageDesc).ToArray<string>();
        }
        /// <summary>
        /// Метод, получающий список известных ошибок
        /// </summary>
        /// <param name="device"></param>
        /// <param name="register"></param>
        /// <returns></returns>
        public static List<CDGTroubleStatus> GetDamageDescription(ICDGPossibleDamage device, ushort register)
        {
            List<CDGTroubleStatus> damageDescription = new List<CDGTroubleStatus>();
            foreach (var dam in device.PossibleDamages)
            {
                // для входов проверяется, равен ли регистр значению ошибки
                if (device is CDGInput)
                    damageDescription.Add(new CDGTroubleStatus(dam.ElemType, device.Id, dam.DamageValue, dam.Damage, register == dam.DamageValue, dam.DamageDesc));
                // иначе проверяется, входит ли ошибка в полученный регистр
                else
                    damageDescription.Add(new CDGTroubleStatus(dam.ElemType, device.Id, dam.DamageValue, dam.Damage, ((register & dam.DamageValue) == dam.DamageValue), dam.DamageDesc));
            }
            return damageDescription;
        }
    }
}
