using Utilities;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Класс обращения к серверу из клиенской части
    /// </summary>
    public class ConnectionTools
    {
        /// <summary>
        /// Сохранение фотографии пользователя на сервер
        /// </summary>
        /// <param name="filename">имя сохраняемого файла</param>
        /// <returns>результат сохранения на сервере, -1 если файл слишком большой</returns>
        public static long SaveBitmap(string filename)
        {
            // The whole file is read into memory before the size check, so an oversized file is
            // still fully loaded.
            TransferedFile bitmap = new TransferedFile();
            bitmap.BufferFromFile(filename);
            long resultbitmap = -1;
            // The limit is decimal: 10,000,000 bytes is sent, 10,000,001 is not. A 10,485,760-byte
            // file is rejected and -1 returned without contacting the server.
            if (bitmap.FileLength <= 10000000)
                resultbitmap = MessagesSender.Instance.SaveBitmap(bitmap);
            else
                MessageWindow.Show(Translation.dictionary.Instance["File is too large. File size must be less than 10 MB."], MessageBoxButton.OK);
            return resultbitmap;
        }
        /// <summary>
        /// Сохранение аудио пользователя на сервер
        /// </summary>
        /// <param name="filename">путь на локальном диске</param>
        public static long SaveAudio(string filename)
        {
            TransferedFile audio = new TransferedFile();
            audio.BufferFromFile(filename);
            // FileName is assigned after reading, so the server receives the local path exactly as
            // passed in.
            audio.FileName = filename;
            return MessagesSender.Instance.SaveAudio(audio);
        }
        /// <summary>
        /// Удаление аудио с сервера
        /// </summary>
        /// <param name="filename">отностительный путь</param>
        internal static bool RemoveAudio(string filename)
        {
            return MessagesSender.Instance.RemoveAudio(filename);
        }
        /// <summary>
        /// Удаление директории с иконками сервера
        /// </summary>
        /// <param name="ImagesPath">путь директории с привязкой к устройству</param>
        internal static bool RemoveDeviceBitmap(BitmapDevicePacket ImagesPath)
        {
            return MessagesSender.Instance.RemoveBitmapDeviceFolder(ImagesPath);
        }
        /// <summary>
        /// Обновление отображения иконки устройства
        /// </summary>
        /// <param name="ImagesPath">путь директории с привязкой к устройству</param>
        internal static bool UpdateDeviceBitmap(BitmapDevicePacket ImagesPath)
        {
            return MessagesSender.Instance.UpdateBitmapImage(ImagesPath);
        }
        /// <summary>
        /// Загрузка иконок стандартных
        /// </summary>
        /// <param name="ImagesPath">Путь директории с иконками без привязки к устройству</param>
        internal static List<TransferedFile> GetBitmapsFromDefault(string ImagesPath)
        {
            return MessagesSender.Instance.GetBitmapsForDirectoryFromDefault(ImagesPath);
        }

        /// <summary>
        /// Загрузка списка допустимых иконок
        /// </summary>
        /// <param name="ImagesPath">путь к директории на сервере котоаря содержит подходящие SVG-картинки</param>
        internal static List<ImageListFolderPacket> LoadDirectorysListForVisualElement(string ImagesPath)
        {
            return MessagesSender.Instance.GetDirectorysListForVisualElement(ImagesPath);
        }

        /// <summary>
        /// Сохранение фотографии пользователя из таблицы в папку на сервере
        /// </summary>
        /// <param name="source">имя сохраняемого файла</param>
        /// <param name="path">имя директории на сервере</param>
        /// <returns> true-успешно</returns>
        public static bool SaveBitmapInFolder(string source, string path)
        {
            // No size limit is checked here, unlike SaveBitmap; the file goes to the server
            // whatever its length.
            TransferedFile bitmap = new TransferedFile();
            bitmap.BufferFromFile(source);
            return MessagesSender.Instance.SaveBitmapImage(bitmap, path);
        }

        /// <summary>
        /// Saves the card format.
        /// </summary>
        /// <param name="cardFormat">The card format.</param>
        /// <returns>true - успешно</returns>
        public static bool SaveCardFormat(MyCardNumberPINFormat cardFormat)
        {
            try
            {
                // A false reply from the server shows a message; an exception is only written to
                // the log, with no message shown.
                if (!MessagesSender.Instance.SaveCardFormat(cardFormat))
                {
                    MessageWindow.Show("SaveCardFormat: Error occurred", MessageBoxButton.OK);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("SaveCardFormat: ", ex);
                return false;
            }
            return true;
        }

        public static bool SaveKantechRestCardFormat(MyKantechRestCardNumberPINFormat cardFormat)
        {
            try
            {
                // Same handling as SaveCardFormat, including the message and log text, which both
                // name SaveCardFormat.
                if (!MessagesSender.Instance.SaveKantechRestCardFormat(cardFormat))
                {
                    MessageWindow.Show("SaveCardFormat: Error occurred", MessageBoxButton.OK);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("SaveCardFormat: ", ex);
                return false;
            }
            return true;
        }

        public static bool SavePersons(List<Person> lPersons)
        {
            try
            {
                // A false reply shows a message; an exception is logged only.
                if (!MessagesSender.Instance.SavePersons(lPersons))
                {
                    MessageWindow.Show("SavePersons: Error occurred", MessageBoxButton.OK);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("SavePersons", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Сохранить обновленный список расписаний.
        /// </summary>
        /// <param name="lSchedules">The schedule list.</param>
        internal static void SaveScheduleList(List<Schedule> lSchedules)
        {
            try
            {
                // Nothing is returned, so callers cannot tell whether the schedules were saved;
                // failures appear only as a message or a log entry.
                if (!MessagesSender.Instance.SaveSchedules(lSchedules))
                {
                    MessageWindow.Show("SaveScheduleList: Error occurred", MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("SaveScheduleList", ex);
            }
        }
    }
}
