namespace Calsavex.NIS.Common.Essential.Integrations.AccessControl.Devices.ValbeBex
{
    public static class ValbeBexStaticProtocol
    {
        /// <summary>
        /// Проверяет пакет на валидность и вытаскивает из него следующий ответ (если он есть)
        /// </summary>
        /// <param name="response"> Пакет, который надо проверить</param>
        /// <param name="nextResponse"> следующий ответ (если он есть)</param>
        /// <returns>Результат валидности пакета</returns>
        public static bool CheckResponseRead(ref byte[] response, out byte[] nextResponse)
        {
            nextResponse = null;
            int len;
            if (response == null || (len = response.Length) < 6)
                return false;
            // Frame layout: A6 F0, a payload length L, L bytes, then 45 0D. The whole frame is L +
            // 5 bytes. For example, L = 3 gives 8 bytes, with 45 at index 6 and 0D at index 7.
            if (response[0] == 0xA6 && response[1] == 0xF0)
            {
                byte lenResponse = response[2];
                // len > L + 4 guarantees that both trailer bytes exist before they are read.
                if (len > lenResponse + 4 && response[lenResponse + 3] == 0x45 && response[lenResponse + 4] == 0x0D)
                {
                    int lenNormalResp = lenResponse + 5;
                    // The tail has to be extracted before the resize, because the resize drops
                    // everything after the first frame.
                    nextResponse = GetNextResponse(response, len, lenNormalResp);
                    System.Array.Resize(ref response, lenNormalResp);
                    // A two-byte payload of E0 E0 is rejected even though the frame itself is well
                    // formed.
                    if (response[2] == 2 && response[3] == 0xE0 && response[4] == 0xE0)
                        return false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Берет следющий пакет из пришедшего ответа (если он есть)
        /// </summary>
        /// <param name="response"> ответ, из которого надо взять следующий</param>
        /// <param name="lenAllResponse"> Длинна ответа</param>
        /// <param name="lenResponse"> Длинна первого пакета из ответа</param>
        private static byte[] GetNextResponse(byte[] response, int lenAllResponse, int lenResponse)
        {
            byte[] nextRes = null;
            int indexNextResponse = lenResponse;
            if (lenAllResponse >= lenResponse + 6)
            {
                while (indexNextResponse < lenAllResponse && response[indexNextResponse] == 0xA6)
                {
                    // A repeat is stepped over using its own length byte, which gives the same L +
                    // 5 size.
                    if (lenAllResponse >= indexNextResponse + lenResponse && IsTheSameResopnse(response, lenResponse, indexNextResponse))
                        indexNextResponse = indexNextResponse + response[2 + indexNextResponse] + 5;
                    else
                    {
                        nextRes = GetSubArray(response, indexNextResponse, lenAllResponse - indexNextResponse);
                        break;
                    }
                }
            }
            return nextRes;
        }

        /// <summary>
        /// Проверяет пакет на то, что первая часть идентична второй
        /// </summary>
        /// <param name="response">пакет, который надо проверить</param>
        /// <param name="lenResponse"> длинна основного пакета </param>
        /// <param name="startIndexNextResponse"> индекс, с которого начинается "следующий пакет" </param>
        private static bool IsTheSameResopnse(byte[] response, int lenResponse, int startIndexNextResponse)
        {
            for (int i = 0; i < lenResponse; i++)
            {
                if (response[i] != response[i + startIndexNextResponse])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Получает данную часть массива
        /// </summary>
        public static byte[] GetSubArray(byte[] array, int startIndex, int len)
        {
            byte[] retArray = new byte[len];
            if (array.Length >= startIndex + len)
            {
                int j = 0;
                for (int i = startIndex; i < startIndex + len; i++)
                {
                    retArray[j++] = array[i];
                }
            }
            return retArray;
        }

        /// <summary>
        /// Абсолютно стандартизированый метод создания данных для отправки.
        /// Включает в себя формирование заголовка и конца.
        /// Добавление данных.
        /// Взятие контрольной суммы
        /// </summary>
        /// <param name="contNb"> Номер контролера </param>
        /// <param name="command"> Номер команды </param>
        /// <param name="data"> Данные </param>
        public static byte[] MakePacket(int contNb, byte command, byte[] data, bool readByte)
        {
            byte[] result = new byte[8 + data.Length];
            //Старт 0х53 сетевая версия
            result[0] = 0x53;
            //Endianess 0х0D
            result[1] = 0x0D;
            //Заносим номер контроллера (на втором бите по отдаваемому смыслу СЧИТАТЬ, а не ПОСЫЛАТЬ)
            result[2] = (byte)((contNb << 1) | (readByte ? 1 : 0));
            //Длинна всех данных (без заголовка и "концовки")
            result[3] = (byte)(data.Length + 2);
            //Записываем команду
            result[4] = command;
            //Записываем данные
            for (int i = 0; i < data.Length; i++)
                result[5 + i] = data[i];
            //Записываем/высчитываем проверочный CHK 
            result[5 + data.Length] = GetChkFor(result); ;
            //Конец coobщения EOF 0x45
            result[5 + data.Length + 1] = 0x45;
            //Перенос CR 0x0D
            result[5 + data.Length + 2] = 0x0D;
            return result;
        }

        /// <summary>
        /// Метод высчитывания проверочного поля
        /// </summary>
        /// <param name="result"> Массив данных </param>
        private static byte GetChkFor(byte[] result)
        {
            byte sum = 0;
            for (int i = 4; i < result.Length - 3; i++)
                sum += result[i];
            return sum;
        }
    }


}
