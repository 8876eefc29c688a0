using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.Essential;
using Calsavex.NIS.Common.Saik;
using Logs.Enum;
using Server.Core.FolderStructure;
using Utilities.Communication;
using ZENRIREN.Entities;

namespace Server.Core.Communication
{
    /// <summary>
    /// Files on the server, device orders and commands, and the requests of the integrations.
    /// Paths of panels, audio and photos are relative to the server folder, as TransferedFile
    /// writes them.
    /// </summary>
    internal partial class HandlingMessages
    {
        /// <summary>
        /// Size of one part of a file sent in parts.
        /// </summary>
        private const int FilePartSize = 512 * 1024;

        /// <summary>
        /// The folder of the server that the update port serves, and the only one it serves.
        /// </summary>
        private const string UpdateFolder = "Update";

        private static string BaseDirectory => AppDomain.CurrentDomain.BaseDirectory;

        private static T Device<T>(long id) where T : AppObject
        {
            return AppObjects.Instance.GetAppObjectById(id) as T;
        }

        private static List<T> PersonsOf<T>(Func<T, bool> predicate) where T : Person
        {
            return Persons.Instance.Items.OfType<T>().Where(predicate).ToList();
        }

        #region Files

        private void AddFiles()
        {
            Reply(MessageType.getServerDirectories, msg => GetPathFolder.Instance.GetServerDirectories(msg.Value));
            Reply(MessageType.removeServerFile, msg => DeleteFile(BaseDirectory + (string)msg.Value));
            Reply(MessageType.removeAudio, msg => DeleteFile(BaseDirectory + @"Audio\" + (string)msg.Value));
            Reply(MessageType.removeBackupFile, msg => DeleteFile(Path.Combine(SingletonServerSetting.Instance.BackupsPath, (string)msg.Value)));
            Reply(MessageType.CopyFile, msg =>
            {
                var paths = (Tuple<string, string>)msg.Value;
                File.Copy(paths.Item1, paths.Item2, true);
                return true;
            });
            Reply(MessageType.getListBackupsPaths, msg => FilesIn(SingletonServerSetting.Instance.BackupsPath));
            Reply(MessageType.getListReportsPaths, msg => FilesIn(SingletonServerSetting.Instance.ReportsPath));
            Reply(MessageType.getBitmapFile, msg => ReadFile(BaseDirectory + (string)msg.Value));
            Reply(MessageType.getAudioFile, msg => ReadFile(BaseDirectory + (string)msg.Value));
            Reply(MessageType.getBitmapsForDirectory, msg => ReadFiles(BaseDirectory + (string)msg.Value));
            Reply(MessageType.getBitmapsForDirectoryFromDefault, msg => ReadFiles(SingletonServerSetting.DefaultPath + (string)msg.Value));
            Reply(MessageType.SaveBitmapFile, msg => ((TransferedFile)msg.Value).SaveFile());
            Reply(MessageType.saveAudioFile, msg => ((TransferedFile)msg.Value).SaveAudioFile());
            Reply(MessageType.SavePhotoFile, msg => ((TransferedFile)msg.Value).SavePhotoFile());
            Reply(MessageType.SaveBitmapImage, msg =>
            {
                var packet = (FilePacket)msg.Value;
                return packet.File.SaveAs(packet.FilePath);
            });
            Reply(MessageType.GetDirectoryListForVisualElement, msg => ImageFolders((string)msg.Value));
            Reply(MessageType.UpdateBitmapImagePath, msg => UpdateBitmaps((BitmapDevicePacket)msg.Value));
            Reply(MessageType.RemoveBitmapDeviceFolder, msg =>
            {
                var packet = (BitmapDevicePacket)msg.Value;
                bool removed = DeleteDirectory(BaseDirectory + packet.ImagePathRoot + packet.OldFolder);
                Connections.Instance.SendToAll(MessageType.MsgDeleteDeviceBitmapFolder, packet);
                return removed;
            });
            Reply(MessageType.getFileStorageManagerUpdate, msg => ((FileRequestBase)msg.Value).CreateResponse());
            Reply(MessageType.getUniqeNameFromTempFile, msg => BackupEngine.Instance.getPathToUniqeBackupFile());
            Reply(MessageType.getPartFile, msg => ReadPart((PartFileTransferReqest)msg.Value));
            Reply(MessageType.sendPartFile, msg => WritePart((PartFileTransfer)msg.Value));
        }

        /// <summary>
        /// The update port's answers (UpdaterConnection): the names of the files in the Update
        /// folder, and one of them in parts. It takes no login, so only that folder is read;
        /// null for any other request.
        /// </summary>
        internal static Message AnswerUpdate(Message request)
        {
            switch (request.Type)
            {
                case MessageType.ObtainFile:
                    return request.ObtainResponseMessage(FilesIn(BaseDirectory + UpdateFolder).Select(f => f.Name).ToList());
                case MessageType.PartFileTransfer:
                    var part = (PartFileTransferReqest)request.Value;
                    return request.ObtainResponseMessage(ReadPart(new PartFileTransferReqest { fileName = Path.GetFileName(part.fileName), filePath = UpdateFolder, filePart = part.filePart }));
                default:
                    return null;
            }
        }

        private static bool DeleteFile(string path)
        {
            if (!File.Exists(path))
                return false;
            File.Delete(path);
            return true;
        }

        private static bool DeleteDirectory(string path)
        {
            if (!Directory.Exists(path))
                return false;
            Directory.Delete(path, true);
            return true;
        }

        private static List<FileInfo> FilesIn(string directory)
        {
            return Directory.Exists(directory) ? new DirectoryInfo(directory).GetFiles().ToList() : new List<FileInfo>();
        }

        private static TransferedFile ReadFile(string path)
        {
            if (!File.Exists(path))
                return null;
            var file = new TransferedFile { FileName = Path.GetFileName(path) };
            file.BufferFromFile(path);
            return file;
        }

        private static List<TransferedFile> ReadFiles(string directory)
        {
            return Directory.Exists(directory) ? Directory.GetFiles(directory).Select(ReadFile).ToList() : new List<TransferedFile>();
        }

        /// <summary>
        /// The image folders under the path; ExistOnDefaultFolder tells a folder that the default
        /// images also hold.
        /// </summary>
        private static List<ImageListFolderPacket> ImageFolders(string imagesPath)
        {
            var directory = BaseDirectory + imagesPath;
            if (!Directory.Exists(directory))
                return new List<ImageListFolderPacket>();
            return Directory.GetDirectories(directory).Select(Path.GetFileName)
                .Select(name => new ImageListFolderPacket(name, Directory.Exists(Path.Combine(SingletonServerSetting.DefaultPath + imagesPath, name))))
                .ToList();
        }

        /// <summary>
        /// Writes the images of a device into its folder, moves the panels' elements onto it and
        /// tells the stations.
        /// </summary>
        private static bool UpdateBitmaps(BitmapDevicePacket packet)
        {
            foreach (var item in packet.Files ?? new List<BitmapTransferedFileItem>())
            {
                if (!item.File.SaveAs(packet.ImagePathRoot + packet.NewFolder + @"\" + item.ImagePathFileName))
                    return false;
            }
            Panels.Instance.ChangeDeviceApperanceOnOtherPanels(packet);
            Connections.Instance.SendToAll(MessageType.MsgUpdateDeviceBitmaps, packet);
            return true;
        }

        private static string PartFilePath(string fileName, string filePath, FileType type)
        {
            switch (type)
            {
                case FileType.Backup:
                    return Path.Combine(SingletonServerSetting.Instance.BackupsPath, fileName);
                case FileType.Report:
                    return Path.Combine(SingletonServerSetting.Instance.ReportsPath, fileName);
                default:
                    return Path.Combine(BaseDirectory + filePath, fileName);
            }
        }

        /// <summary>
        /// Part filePart of the file; the last part carries the status complete.
        /// </summary>
        private static PartFileTransfer ReadPart(PartFileTransferReqest request)
        {
            var path = PartFilePath(request.fileName, request.filePath, request.FType);
            var part = new PartFileTransfer { fileName = request.fileName, filePath = request.filePath, filePart = request.filePart, FType = request.FType };
            if (!File.Exists(path))
            {
                part.status = FileTransferStatus.notExists;
                return part;
            }
            using (var stream = File.OpenRead(path))
            {
                part.length = stream.Length;
                long offset = (long)request.filePart * FilePartSize;
                if (offset > stream.Length)
                {
                    part.status = FileTransferStatus.overFlow;
                    return part;
                }
                stream.Position = offset;
                var buffer = new byte[Math.Min(FilePartSize, stream.Length - offset)];
                stream.Read(buffer, 0, buffer.Length);
                part.buffer = buffer;
                part.status = offset + buffer.Length >= stream.Length ? FileTransferStatus.complete : FileTransferStatus.part;
            }
            return part;
        }

        /// <summary>
        /// Parts sent to the server go to its temporary folder, under the name of the path the
        /// station sends (the one getUniqeNameFromTempFile answered), part 0 starting the file.
        /// </summary>
        private static bool WritePart(PartFileTransfer part)
        {
            var path = BaseDirectory + @"tempFile\" + Path.GetFileName(part.filePath);
            using (var stream = new FileStream(path, part.filePart == 0 ? FileMode.Create : FileMode.Append))
            {
                stream.Write(part.buffer, 0, part.buffer.Length);
            }
            return true;
        }

        #endregion

        #region Devices

        private void AddDevices()
        {
            Add(MessageType.DeviceOrder, msg => DoOrder((OrderPacket)msg.Value));
            Add(MessageType.RequestPWMOrder, msg => DoOrder((OrderPacket)msg.Value));
            Add(MessageType.ExecuteScenario, msg => ActionTriggers.Instance.Execute((long)msg.Value, Client));
            Add(MessageType.executeScenario, msg => ActionTriggers.Instance.Execute((long)msg.Value, Client));
            Add(MessageType.MessageExecuteActionTrigger, msg => ActionTriggers.Instance.Execute((long)msg.Value, Client));
            Add(MessageType.LogCommit, msg => CommitLog((LogCommitPacket)msg.Value, MessageType.MsgCommitAlarm));
            Add(MessageType.DamageCommit, msg => CommitLog((LogCommitPacket)msg.Value, MessageType.MsgCommitDamage));
            Add(MessageType.Sleeper, msg =>
            {
                var packet = (SleeperPacket)msg.Value;
                Kernel.Instance.AddLog(new UserLog(packet.Log, packet.Description, Client.CurrentLoggedUser.Id, Client.CurrentLoggedUser.Login));
            });

            Reply(MessageType.deviceCommand, msg => CommandMessages.Instance.createAndAddCommandMessage((MessageTransfer)msg.Value));
            Reply(MessageType.askCommandState, msg => CommandMessages.Instance.checkResultOfCommand((MessageTransfer)msg.Value));
            Reply(MessageType.stopCommand, msg => CommandMessages.Instance.stopCommand((MessageTransfer)msg.Value));

            Reply(MessageType.getSatelPersonel, msg => Device<IntegraEthn>((long)msg.Value)?.GetSatelPersonnel());
            Reply(MessageType.getSiemensPersonel, msg => Device<Siemens>((long)msg.Value)?.GetSiemensPersonel());
            Reply(MessageType.getGalaxyPersonel, msg => PersonsOf<GalaxyPersonel>(p => p.deviceId == (long)msg.Value));
            Reply(MessageType.getDscNeoPersonel, msg => PersonsOf<DscNeoPersonel>(p => p.deviceId == (long)msg.Value));
            Reply(MessageType.getHartmannPersonel, msg => PersonsOf<HartmannPersonel>(p => p.deviceId == (long)msg.Value));
            Reply(MessageType.getCaltetoPersonel, msg => Device<Calsavex.NIS.Common.Calteto>((long)msg.Value)?.GetLocalPersons());
            Reply(MessageType.getSaikPersonel, msg => Device<SaikServer>((long)msg.Value)?.GetSaikPersonnel());
            Reply(MessageType.getAssaPersonnel, msg => Device<AssaServer>((long)msg.Value)?.GetPersonnel());
            Reply(MessageType.saveModifiedCaltetoPersons, msg =>
            {
                var persons = ItemsOf<CaltetoPerson>(msg);
                return persons.Count == 0 ? string.Empty : Device<Calsavex.NIS.Common.Calteto>(persons[0].CaltetoId)?.SynchronizeUsers(persons);
            });
            Reply(MessageType.saveModifiedKantechRestPersons, msg =>
            {
                var persons = ItemsOf<KantechRestPerson>(msg);
                return persons.Count == 0 ? string.Empty : Device<KantechRestServer>(persons[0].DeviceId)?.SaveUsers(persons);
            });
            Reply(MessageType.saveModifiedSaikPersons, msg =>
            {
                var persons = ItemsOf<SaikPerson>(msg);
                return persons.Count == 0 ? string.Empty : Device<SaikServer>(persons[0].DeviceId)?.SaveUsers(persons);
            });
            Reply(MessageType.saveModifiedSaikKeyPermissions, msg =>
                AppObjects.Instance.Items.OfType<SaikServer>().FirstOrDefault()?.AssignKeyPermissions(ItemsOf<SaikKeyItemTransfer>(msg)));

            Reply(MessageType.getKantechCardTypes, msg => AppObjects.Instance.Items.OfType<KantechServer>().FirstOrDefault()?.ObtainCardTypesFromSmartlink() ?? new List<CardSettings>());
            Reply(MessageType.getCardTypeAccessGroups, msg => CardTypesAccessGroups((long)msg.Value));
            // The KaDe card editor sends the Kantech card requests with its KaDe system's id.
            Reply(MessageType.deleteKantechCard, msg =>
            {
                var packet = (CardPacket)msg.Value;
                if (Device<KaDe>(packet.Id) is KaDe kade)
                    return DeleteKaDeCard(kade, packet.CardNumber);
                return Device<KantechServer>(packet.Id)?.DeleteCard(packet.CardNumber) ?? -1;
            });
            Reply(MessageType.deleteCardById, msg =>
            {
                var packet = (CardPacket)msg.Value;
                return Device<KantechRestServer>(packet.Id)?.DeleteCardById(packet.CardId) ?? -1;
            });
            Add(MessageType.GetCardsFromCHC, msg =>
            {
                var id = (long)msg.Value;
                Device<KantechServer>(id)?.RefreshCards(id);
                Device<KantechRestServer>(id)?.RefreshCards(id);
                Device<KaDe>(id)?.ReadCardsFromDatabase();
                _send(msg.ObtainResponseMessage(true));
                // The card editor that asked waits for the device's cards.
                Client.Send(MessageType.MsgCards, Persons.Instance.GetPersonsByDeviceId(id));
            });
            Reply(MessageType.addKantechCard, msg =>
            {
                var card = (CardParameters)msg.Value;
                if (Device<KaDe>(card.DeviceId) is KaDe kade)
                    return WithSentPhoto(photo => kade.AddCard(card, photo));
                return Device<KantechServer>(card.DeviceId)?.AddCard(card, Persons.PictureDirectory + Person.GetPictureName(card.PersonId)) ?? -1;
            });
            Reply(MessageType.modifyKantechCard, msg =>
            {
                var card = (CardParameters)msg.Value;
                if (Device<KaDe>(card.DeviceId) is KaDe kade)
                    return WithSentPhoto(photo => kade.ModifyCard(card, photo)) ? 0 : -1;
                return Device<KantechServer>(card.DeviceId)?.ModifyCard(card, Persons.PictureDirectory + Person.GetPictureName(card.PersonId)) ?? -1;
            });
            Reply(MessageType.getKantechCard, msg =>
            {
                var packet = (CardPacket)msg.Value;
                var card = new CardParameters();
                var person = Persons.Instance.GetPersonByCard(packet.Id, packet.CardNumber);
                if (Device<KaDe>(packet.Id) is KaDe kade)
                    kade.GetCardInfoPicture(packet.CardNumber, ref card, person?.Id ?? 0);
                else if (Device<KantechServer>(packet.Id) is KantechServer kantech)
                    kantech.GetCardInfo(packet.CardNumber, ref card, person?.PicturePath ?? string.Empty);
                else
                    return null;
                return card;
            });
            // The number formats of the card editors, each in its own file, as KantechRestServer
            // reads its own.
            Reply(MessageType.getKantechCardFormat, msg => Loader.Load<MyCardNumberPINFormat>(null));
            Reply(MessageType.saveKantechCardFormat, msg => LogIfSaved(Loader.Save((MyCardNumberPINFormat)msg.Value, null), LogType.CardFormatChanged));
            Reply(MessageType.getKantechRestCardFormat, msg => Loader.Load<MyKantechRestCardNumberPINFormat>(null));
            Reply(MessageType.saveKantechRestCardFormat, msg => LogIfSaved(Loader.Save((MyKantechRestCardNumberPINFormat)msg.Value, null), LogType.CardFormatChanged));
            Reply(MessageType.getKantechRestFriendlyError, msg =>
            {
                var packet = (KantechRestFriendlyErrorPacket)msg.Value;
                var rest = Device<KantechRestServer>(packet.DeviceId);
                if (rest != null)
                {
                    var text = rest.Communication.GetFriendlyErrorText(rest.Operator.SessionKey, packet.ErrorNb);
                    packet.ReceivedError = !text.HasError;
                    packet.ErrorMes = text.ErrorMessage;
                }
                return packet;
            });
            Reply(MessageType.getRange, msg =>
            {
                var device = AppObjects.Instance.GetAppObjectById((long)msg.Value);
                if (device is IRangeAmbient ambient)
                    return ambient.GetRemoteRange();
                return (device as IRange)?.GetRemoteRange();
            });
            Reply(MessageType.AskForDownloadPolon6000Configuration, msg => Device<Polon6000>(((FTPInfoPolon6000Packet)msg.Value).CentralId)?.AskForConfiguration());
            Reply(MessageType.downloadPolon6000Configuration, msg => Device<Polon6000>(((FTPDownloadFilePolon6000ConfigurationPacket)msg.Value).CentralId)?.DownloadConfigurationFromFtp());
            Reply(MessageType.startSettingValbeBexElements, msg =>
            {
                var element = AppObjects.Instance.GetAppObjectById(((IValbeBexElement)msg.Value).Id) as IValbeBexSettableElement;
                element?.SendSettings();
                return element != null;
            });
            Reply(MessageType.setInitializeValbeBexController, msg =>
            {
                var controller = Device<ValbeBexControllerBase>((long)msg.Value);
                controller?.InitController();
                return controller != null;
            });
        }

        /// <summary>
        /// The order carries this station as its source, so devices can tell who gave it.
        /// </summary>
        private void DoOrder(OrderPacket packet)
        {
            packet.MyOrder.SetSource(Client);
            AppObjects.Instance.DoCommand(packet.MyOrder, packet.AppObjectId);
        }

        /// <summary>
        /// The operator's acknowledgement: the device's alarm is committed and dropped from the
        /// stored alarms, and every station is told.
        /// </summary>
        private void CommitLog(LogCommitPacket packet, MessageType broadcast)
        {
            var device = AppObjects.Instance.GetAppObjectById(packet.Log.DevId);
            if (device != null)
            {
                AppObjects.Instance.CommitAlarm(device);
                AlarmMemory.RemoveAll(new[] { device.Id });
            }
            var user = Client.CurrentLoggedUser;
            string text = Translation.dictionary.Instance["Operator"] + ": " + user.Login + " - " + packet.CommitMessage;
            Kernel.Instance.AddLog(new UserLog(LogType.AlarmCommit, text, user.Id, user.Login, device));
            Connections.Instance.SendToAll(broadcast, packet);
        }

        /// <summary>
        /// A successful save goes to the journal under the operator who saved; the stations act on
        /// its type (a card format change refreshes their open Kantech REST person lists).
        /// </summary>
        private bool LogIfSaved(bool saved, LogType type)
        {
            if (saved)
            {
                var user = Client.CurrentLoggedUser;
                Kernel.Instance.AddLog(new UserLog(type, Log.GetTypeDescription(type), user.Id, user.Login));
            }
            return saved;
        }

        private static CardTypesAccessGroupsPacket CardTypesAccessGroups(long id)
        {
            var packet = new CardTypesAccessGroupsPacket { CardTypes = new List<CardSettings>(), CardAccessGroups = new List<CardSettings>() };
            var cardTypes = packet.CardTypes;
            var cardAccessGroups = packet.CardAccessGroups;
            int errorCode = 0;
            if (Device<KantechRestServer>(id) is KantechRestServer rest)
                rest.GetCardTypesAccessGroups(ref cardTypes, ref cardAccessGroups, ref errorCode);
            else if (Device<KaDe>(id) is KaDe kade)
            {
                // The KaDe card editor lists the departments as the card types.
                cardTypes = kade.GetDepartments();
                cardAccessGroups = kade.GetCardAccessGroup();
            }
            else
                Device<KantechServer>(id)?.GetCardTypesAccessGroups(ref cardTypes, ref cardAccessGroups);
            packet.CardTypes = cardTypes;
            packet.CardAccessGroups = cardAccessGroups;
            packet.ErrorCode = errorCode;
            return packet;
        }

        /// <summary>
        /// Deletes the card's employee from the KaDe database: 1 when deleted, as the KaDe card
        /// editor reads it, else 0.
        /// </summary>
        private static int DeleteKaDeCard(KaDe kade, string cardNumber)
        {
            var person = Persons.Instance.GetPersonByCard(kade.Id, cardNumber);
            var card = person?.Cards.FirstOrDefault(c => c.CardNb == cardNumber);
            return (card != null && kade.DeleteCard(person, card.ACId.ToString())).BoolToInt();
        }

        /// <summary>
        /// Runs a KaDe card change with the photo its editor sent just before the card
        /// (TransferedFile.SavePhotoFile writes Photo.jpg), or with none when it sent none; a sent
        /// photo serves one card only.
        /// </summary>
        private static T WithSentPhoto<T>(Func<string, T> change)
        {
            var photo = BaseDirectory + "Photo.jpg";
            if (!File.Exists(photo))
                return change(string.Empty);
            try
            {
                return change(photo);
            }
            finally
            {
                File.Delete(photo);
            }
        }

        #endregion
    }
}
