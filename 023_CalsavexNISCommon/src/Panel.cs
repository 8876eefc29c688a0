/*
 * Panel holds one display panel: its zoom and navigation settings, its background image ids, its
 * list of visual elements and helpers that load background images from the application's Panels
 * folder. A missing image is requested from the server through MessagesSender and saved locally.
 * Most internal methods turn an incoming event into a typed action from PanelActions. They run it
 * on matching elements in every shown copy of this panel, looked up in ShownPanels by Id, and for
 * some events on this instance's own elements too. DeleteElements rebuilds the element list after
 * device configuration changes: it swaps elements in place for NotExistedDeviceElement
 * placeholders or new device elements that keep the old geometry, then drops repeated Ids.
 * DisplayElementWithPanelName is a small label pairing a display element Id with a description
 * that names its panel.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.DeviceTrouble;
using Calsavex.NIS.Common.Devices;
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.Events;
using Calteto;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using Utilities;
using Torlaren.Integrations.Polon.P6000;
using DorsaTor.CachedBitmapImages;
using DorsaTor.Essential;
using Calsavex.NIS.Common.P6000.ConfigurationUpdater;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Serializable panel model; Name raises change notification through SetProperty from
    /// BindableBase, while the other properties are plain auto-properties that raise none.
    /// </summary>
    [Serializable]
    public class Panel : BindableBase, IOwner, Entities.IElement, Entities.IIdentifiable
    {
        public int SortingIndex { get; set; }

        #region стандартные параметры

        
        
        /// <summary>
        /// Zoom is kept as a percentage and read through ZoomDefault as a scale factor; null means
        /// no zoom was set.
        /// </summary>
        public int? Zoom { get; set; }
        /// <summary>
        /// Этот параметр может содержать значение, введенное оператором ПК.
        /// Во время тревоги возможно переключиться на другой зум, который задается тут.
        /// Используется при тревоге при срабатывании IAlarmElement типа ZoomAlarm.GoToThisZoom
        /// </summary>
        public int? ZoomInAlarm { get; set; }
        /// <summary>
        /// Null means the panel has no default navigation point; ZoomPointId turns that into -1.
        /// </summary>
        public long? DefaultNavigationPointId { get; set; }
        /// <summary>
        /// Это параметр ВИДЕО.
        /// Включает или нет превью на мониторе в UserPanel.
        /// </summary>
        public bool ZoomPreviewEnabled { get; set; }
        /// <summary>
        /// это параметр ВИДЕО.
        /// Включает или нет возможность скролом колесика мыши изменить Zoom в UserPanel.
        /// </summary>
        public bool ScrollZoomDisabled { get; set; }
        /// <summary>
        /// Включает или нет отображения плана помещения, на котором задается зум, на UserPanel а его невидимость. Чтобы была видна миникарта, надо, чтобы и в UserPanel было включено отображение миникарты.
        /// </summary>
        public bool IsBackgroundMinimap { get; set; }
        /// <summary>
        /// Включает или нет отображения элементов панели, которые на ней создали, а не только наследованых. Чтобы было актуальным, надо, чтобы и в UserPanel было включено отображение элементов.
        /// </summary>
        public bool IsBackgroundElements { get; set; }
        /// <summary>
        /// Converts the Zoom percentage to a scale factor, for example Zoom 150 gives 1.5 and Zoom
        /// 25 gives 0.25; with no value the scale is 1.0.
        /// </summary>
        public double ZoomDefault
        {
            get
            {
                if (Zoom.HasValue)
                {
                    return ((double)Zoom.Value) / 100;
                }
                else return 1;
            }
        }
        /// <summary>
        /// Same conversion for the alarm zoom: ZoomInAlarm 200 gives 2.0, and no value gives 1.0.
        /// </summary>
        public double ZoomAlarm
        {
            get
            {
                if (ZoomInAlarm.HasValue)
                {
                    return ((double)ZoomInAlarm.Value) / 100;
                }
                else return 1;
            }
        }
        /// <summary>
        /// Returns the default navigation point Id, or -1 when none is set, so callers get a plain
        /// long.
        /// </summary>
        public long ZoomPointId
        {
            get
            {
                if (DefaultNavigationPointId.HasValue)
                {
                    return DefaultNavigationPointId.Value;
                }
                else return -1;
            }
        }
        /// <summary>
        /// True only when the background bitmap Id equals the main bitmap Id and the panel has at
        /// least one element; either condition failing gives false.
        /// </summary>
        public bool IsActualBackgroundElements
        {
            get
            {
                if (BitmapId == BitmapBackgroundId
                  && LVisulaElements.Count > 0)
                {
                    return true;
                }
                else return false;
            }
        }
        /// <summary>
        /// Re-reads the panel with this Id through MessagesSender and copies its name, zoom values,
        /// navigation point, preview, scroll, minimap and element flags, and background id.
        /// BitmapId, Owner and the element list are left as they are, and nothing changes when the
        /// server returns null.
        /// </summary>
        internal void Update()
        {
            Panel sp = MessagesSender.Instance.GetPanel(this.Id);
            if (sp != null)
            {
                Name = sp.Name;
                Zoom = sp.Zoom;
                ZoomInAlarm = sp.ZoomInAlarm;
                DefaultNavigationPointId = sp.DefaultNavigationPointId;
                ZoomPreviewEnabled = sp.ZoomPreviewEnabled;
                ScrollZoomDisabled = sp.ScrollZoomDisabled;
                IsBackgroundMinimap = sp.IsBackgroundMinimap;
                IsBackgroundElements = sp.IsBackgroundElements;
                BitmapBackgroundId = sp.BitmapBackgroundId;

            }
        }

        /// <summary>
        /// Finds navigation point nvPointId among the NavigationPointElement items and returns its
        /// relative position as the offsets. Every other navigation point goes into listPoint, and
        /// when the point is found a centre point (0.5, 0.5) is appended. Example: id 5 at (0.2,
        /// 0.3) and another point at (0.7, 0.1) give offsets 0.2 and 0.3 and listPoint [(0.7, 0.1),
        /// (0.5, 0.5)]. If the Id is absent, the offsets stay at the centre 0.5 and listPoint holds
        /// all points with no centre entry. If two points share the Id, the last one wins.
        /// </summary>
        public void GetNavigationPointOffsetPosition(long nvPointId, out double xOffset, out double yOffset, out List<System.Windows.Point> listPoint)
        {
            xOffset = 0.5;
            yOffset = 0.5;
            listPoint = new List<System.Windows.Point>();

            bool haveMainPoint = false;
            var navPointList = GetElementsOfType<NavigationPointElement>();
            foreach (var ve in navPointList)
            {
                if (ve.Id == nvPointId)
                {
                    xOffset = ve.RelativeLeft;
                    yOffset = ve.RelativeTop;
                    haveMainPoint = true;
                }
                else
                {
                    listPoint.Add(new System.Windows.Point(ve.RelativeLeft, ve.RelativeTop));
                }
            }
            if (haveMainPoint)
            {
                listPoint.Add(new System.Windows.Point(0.5, 0.5));
            }
        }

        public System.Windows.Size LastMainCanvasSize { get; set; }
        #endregion стандартные параметры

        /// <summary>
        /// Public parameterless constructor, which XmlSerializer (whose attributes this class uses)
        /// needs; Id, Owner and the bitmap ids keep their default values and Name stays null.
        /// </summary>
        public Panel()

        { }

        /// <summary>
        /// A new panel takes the current client type as Owner and a fresh Id from Kernel. Both
        /// bitmap ids start at 0 and the minimap is on by default.
        /// </summary>
        public Panel(string name)
        {
            this.Owner = ClientInfo.AppClientType;
            this.Id = Kernel.GetNewId();
            BitmapId = 0;
            BitmapBackgroundId = 0;
            Name = name;
            IsBackgroundMinimap = true;
        }

        public long Id
        {
            get; set;
        }

        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                SetProperty(ref this.name, value);
            }
        }

        /// <summary>
        /// Names the main background file "&lt;BitmapId&gt;.png" in the Panels folder, used by
        /// ObtainBackground and PixelSize.
        /// </summary>
        public long BitmapId { get; set; }

        /// <summary>
        /// Compared with BitmapId in IsActualBackgroundElements; copied from the server in Update.
        /// </summary>
        public long BitmapBackgroundId { get; set; }

        /// <summary>
        /// Not written to XML, so after deserialization it is always false until set.
        /// </summary>
        [XmlIgnore]
        public bool IsStartup { get; set; }        

        public int WindowNb { get; set; }

        /// <summary>
        /// Loads "&lt;BitmapId&gt;.png" decoded to the given size; the sizes are truncated to int,
        /// so 1920.7 becomes 1920.
        /// </summary>
        public ImageBrush ObtainBackground(double width, double height)
        {
            string fileName = this.BitmapId.ToString() + ".png";
            return GetBackgroundFromImg(fileName, (int)width, (int)height);
        }
        /// <summary>
        /// Not serialized; each read loads "back&lt;Id&gt;.png" with decode size 0 × 0 from the
        /// optional parameters' defaults.
        /// </summary>
        [XmlIgnore]
        public ImageBrush BackgroundElements
        {
            get
            {
                string fileName = "back" + this.Id.ToString() + ".png";
                return GetBackgroundFromImg(fileName);
            }

        }

        /// <summary>
        /// Reads the pixel size of Panels\&lt;BitmapId&gt;.png under the base directory on every
        /// access. When the file is absent it falls back to the Visualization default width and
        /// height, cast to int.
        /// </summary>
        public System.Drawing.Size PixelSize
        {
            get
            {
                string pathName = string.Format("{0}Panels\\{1}.png", AppDomain.CurrentDomain.BaseDirectory, BitmapId);
                if (File.Exists(pathName))
                {
                    return BitmapImgFromFile.PixelSize(pathName);
                }
                else
                    return new System.Drawing.Size((int)Calsavex.NIS.Common.ClientSide.Visualization.DEFAULT_WIDTH, (int)Calsavex.NIS.Common.ClientSide.Visualization.DEFAULT_HEIGHT);
            }
        }

        /// <summary>
        /// Builds a brush that starts with the cached "default16x9" image from "Client". If the
        /// file exists it is decoded through the bitmap cache at the requested size and set to
        /// Fill, centred. Otherwise the Panels folder is created if needed and the file is
        /// requested from the server; on success the method calls itself and now finds the saved
        /// file. If the fetch fails, the default image is returned with the brush's default
        /// stretch.
        /// </summary>
        private ImageBrush GetBackgroundFromImg(string fileName, int width = 0, int height = 0)
        {
            ImageBrush ib = new ImageBrush();

            ib.ImageSource = CachedBitmapImages.FromUri("Client", "default16x9");
            string pathName = AppDomain.CurrentDomain.BaseDirectory + "Panels\\" + fileName;
            if (File.Exists(pathName))
            {
                DecodeSize decSize = new DecodeSize(width, height);
                ib.ImageSource = CachedBitmapImages.FromFile(pathName, decSize);
                ib.Stretch = Stretch.Fill;
                ib.AlignmentX = AlignmentX.Center;
                ib.AlignmentY = AlignmentY.Center;
            }
            //не могу найти картинку, пробую получить ее с сервера
            else
            {
                if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Panels\\"))
                {
                    //Директории Panels не существует - ее надо создать
                    Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Panels\\");
                }

                if (TryToGetFileFromServer("Panels\\" + fileName))
                    ib = GetBackgroundFromImg(fileName, width, height);
                //используем рекурсию с условием выхода - файл создан.
                //если файл по какой то причине не пришел - то картинка остается дефолтной
            }

            return ib;
        }

        // Для отображения изменений дополнительных параметров у устройств, отображенных на других панелях и находящихся в памяти.
        /// <param name="pack">Содержит информацию о том, что, к какой группе, из какой в какую нужно перенести.</param>
        public bool ChangeDeviceApperanceOnOtherPanel(Calsavex.NIS.Common.Comunication.BitmapDevicePacket pack)
        {
            bool wasChange = false;
            if (HasVisualElementOfType<IImages>())
            {
                foreach (var ve in GetElementsOfType<IImages>())
                {
                    if (ve.ImagePath == (pack.ImagePathRoot))
                    {

                        if (string.IsNullOrEmpty(pack.NewFolder))
                        {
                            var folders = ImageDeviceElement.GetImageFolders(pack.ImagePathRoot);
                            if (folders.Any())
                            {
                                ve.ImageFolder = folders[0].ImageFolderName;
                            }
                            else
                            {
                                ve.ImageFolder = ImageDeviceElement.ImageFolderDefault;
                            }
                        }
                        else
                        {
                            ve.ImageFolder = pack.NewFolder;
                        }
                        wasChange = true;
                    }
                }
            }
            return wasChange;
        }

        /// <summary>
        /// Runs the mute action on shown copies and on this instance, so the stored model changes
        /// as well as the display.
        /// </summary>
        internal void OnMuteAlarm(ILogAdapter al)
        {
            var action = PanelActions.GetOnMuteAlarmAction(al);
            OnShownPanelsDo(action);
            OnThisDo(action);
        }

        /// <summary>
        /// Recursively deletes the directory formed by plainly joining old.ImagePathRoot and
        /// old.OldFolder, so the root must end with a separator. The deletion runs only when the
        /// panel has an IImages element; after the first pass the Exists check makes further passes
        /// do nothing. Any error is logged and not rethrown.
        /// </summary>
        public void RemoveVisualElementFiles(Calsavex.NIS.Common.Comunication.BitmapDevicePacket old)
        {
            try
            {
                foreach (var ve in GetElementsOfType<IImages>())
                {
                    if (Directory.Exists(old.ImagePathRoot + old.OldFolder))
                        Directory.Delete(old.ImagePathRoot + old.OldFolder, true);
                }

            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("RemoveVisualElementFiles error ", ex);
            }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The path is relative to the application base directory, for example "Panels\12.png". It
        /// returns true only when the server sent a file and it was saved there. A null reply
        /// returns false, and any exception is logged with the path and returns false.
        /// </summary>
        public static bool TryToGetFileFromServer(string path)
        {
            try
            {
                if (!System.IO.Directory.Exists(System.AppDomain.CurrentDomain.BaseDirectory + "Panels\\"))
                {
                    //Директории Panels не существует - ее надо создать
                    System.IO.Directory.CreateDirectory(System.AppDomain.CurrentDomain.BaseDirectory + "Panels\\");
                }

                TransferedFile tf = MessagesSender.Instance.GetBitmap(path);
                if (tf != null)
                {
                    tf.Image.Save(AppDomain.CurrentDomain.BaseDirectory + path);
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("TryToGetFileFromServer: " + path + " " + ex.Message);
            }
            return false;
        }

        private List<VisualElement> lVisualElements;
        /// <summary>
        /// The getter creates an empty list on first use, so it never returns null; only this class
        /// can assign a new list, in RemoveDuplicatesVisualElements and
        /// SetStateOfVisualElementsDirectly.
        /// </summary>
        public List<VisualElement> LVisulaElements
        {
            get
            {
                if (lVisualElements == null)
                { lVisualElements = new List<VisualElement>(); }
                return lVisualElements;
            }

            private set
            {
                lVisualElements = value;
            }
        }

        private SlidableBarTemplate _slidableBarTemplate;
        /// <summary>
        /// Created on first read; setting null makes the next read create a fresh template.
        /// </summary>
        public SlidableBarTemplate SlidableBarTemplate
        {
            get
            {
                if (_slidableBarTemplate == null)
                {
                    _slidableBarTemplate = new SlidableBarTemplate();
                }
                return _slidableBarTemplate;
            }
            set { _slidableBarTemplate = value; }
        }

        /// <summary>
        /// Applies the state change and then refreshes synoptic tables, both only on shown copies;
        /// this instance's elements are not touched.
        /// </summary>
        internal void SetState(StateChangePacket stateChangePacket)
        {
            var action = PanelActions.GetOnNewStateAction(stateChangePacket);
            OnShownPanelsDo(action);

            var stAction = PanelActions.GetRefreshSynopticTableStateAction(stateChangePacket);
            OnShownPanelsDo(stAction);
        }
        /// <summary>
        /// Same two-step pattern as SetState, for trouble packets.
        /// </summary>
        internal void TroubleChange(TroublePacket packet)
        {
            var action = PanelActions.GetOnNewTroubleAction(packet);
            OnShownPanelsDo(action);

            var stAction = PanelActions.GetRefreshSynopticTableTroubleAction(packet);
            OnShownPanelsDo(stAction);
        }

        internal void SetDefaultSettings(long visualId)
        {
            var action = PanelActions.SetDefaultSettingsAction(visualId);
            OnShownPanelsDo(action);
            OnThisDo(action);
        }

        /// <summary>
        /// Only shown copies get the new measure.
        /// </summary>
        internal void SetChangedMeasure(AppObject ob)
        {
            var action = PanelActions.GetMeasureChangedAction(ob);
            OnShownPanelsDo(action);
        }

        /// <summary>
        /// Updates the value on shown copies, then refreshes synoptic tables with it.
        /// </summary>
        internal void SetChangedValue(AppObject ob)
        {
            var action = PanelActions.GetValueChangedAction(ob);
            OnShownPanelsDo(action);
            var stAction = PanelActions.GetRefreshSynopticTableValueAction(ob);
            OnShownPanelsDo(stAction);
        }

        internal void OnGetUsers(List<ConnectedUser> users)
        {
            var action = PanelActions.GetAddUsersAction(users);
            OnShownPanelsDo(action);
            OnThisDo(action);
        }


        internal void GotNewLog(ILogAdapter log)
        {
            var action = PanelActions.GetGotNewLogAction(log);
            OnShownPanelsDo(action);
        }

        internal void OnAlarmCommit(ILogAdapter al)
        {
            var action = PanelActions.GetOnAlarmCommitAction(al);
            OnShownPanelsDo(action);
        }

        internal void OnDamageCommit(Damage dm)
        {
            var action = PanelActions.GetOnDamageCommitAction(dm);
            OnShownPanelsDo(action);
        }

        /// <summary>
        /// A null stream is ignored; otherwise the action targets DisplayElement items on shown
        /// copies only, selected by displayID inside PanelActions.
        /// </summary>
        internal void ChangeCamera(Stream stream, long displayID)
        {
            if (stream == null)
                return;
            Action<DisplayElement> action = PanelActions.GetChangeCameraAction(stream, displayID);
            OnShownPanelsDo(action);
        }
        internal void SetFullscreen(long displayID, bool isFullscreenShuldBeEnabled)
        {
            Action<DisplayElement> action = PanelActions.GetSetFullscreenAction(displayID, isFullscreenShuldBeEnabled);
            OnShownPanelsDo(action);
        }
        /// <summary>
        /// Overload without displayID; the choice of display is left to the action PanelActions
        /// builds.
        /// </summary>
        internal void ChangeCamera(Stream stream)
        {
            if (stream == null)
                return;
            Action<DisplayElement> action = PanelActions.GetChangeCameraAction(stream);
            OnShownPanelsDo(action);
        }

        /// <summary>
        /// Change and revert of a virtual zone's composition are applied to both shown copies and
        /// this instance.
        /// </summary>
        internal void ChangeCompositionOfZone(long virtualZoneId, VirtualZoneComposition composition)
        {
            Action<VirtualZone> action = PanelActions.GetChangeCompositionOfZoneAction(virtualZoneId, composition);
            OnShownPanelsDo(action);
            OnThisDo(action);
        }
        internal void RevertCompositionOfZone(long virtualZoneId, VirtualZoneComposition composition)
        {
            Action<VirtualZone> action = PanelActions.GetRevertCompositionOfZoneAction(virtualZoneId, composition);
            OnShownPanelsDo(action);
            OnThisDo(action);
        }


        internal void TryToDisplayPersonPhoto(Log log)
        {
            Action<PhotoElement> action = PanelActions.GetSetPhotoAction(log);
            OnShownPanelsDo(action);
            OnThisDo(action);
        }
        internal void TryToShowText(ACLog log)
        {
            Action<TextElement> action = PanelActions.GetSetTextsAction(log);
            OnShownPanelsDo(action);
            OnThisDo(action);
        }
        internal void OnCallRequest(StentofonStation station)
        {
            Action<StentofonCallRequestsElement> action = PanelActions.GetOnCallRequestAction(station);
            OnShownPanelsDo(action);
            OnThisDo(action);
        }

        internal void SetChangedDev(AppObject ob)
        {
            Action<DeviceElement> action = PanelActions.GetDevChangedAction(ob);
            OnShownPanelsDo(action);
            OnThisDo(action);
        }

        /// <summary>
        /// Two passes: real ImageDeviceElement items and NotExistedDeviceElement placeholders both
        /// get the reload, on shown copies and on this instance.
        /// </summary>
        internal void ReloadBitmapDevices(Calsavex.NIS.Common.Comunication.BitmapDevicePacket pack)
        {
            Action<ImageDeviceElement> action = PanelActions.GetReloadBitmapDevices(pack);
            OnShownPanelsDo(action);
            OnThisDo(action);

            Action<NotExistedDeviceElement> actionNot = PanelActions.GetReloadBitmapDevicesNotExisted(pack);
            OnShownPanelsDo(actionNot);
            OnThisDo(actionNot);
        }

        /// <summary>
        /// Keeps the first element for each Id in its original order and replaces the list with the
        /// result. Each repeated Id is logged once to the "VisualElements" log, with the device
        /// name for an ImageDeviceElement. Example: Ids [1, 2, 1, 1] leave [1, 2] and one log line
        /// for Id 1.
        /// </summary>
        private void RemoveDuplicatesVisualElements()
        {
            List<VisualElement> uniqueList = new List<VisualElement>();
            List<VisualElement> duplicatedList = new List<VisualElement>();
            foreach (var v in LVisulaElements)
            {
                if (!uniqueList.Any(x => x.Id == v.Id))
                {
                    uniqueList.Add(v);
                }
                else if (!duplicatedList.Any(x => x.Id == v.Id))
                {
                    duplicatedList.Add(v);
                }
            }
            LVisulaElements = uniqueList;
            foreach (var ve in duplicatedList)
            {
                var devE = ve as ImageDeviceElement;
                if (devE != null)
                {
                    LogsTools.AddLogToFile("duplicated element Id:" + devE.Id.ToString() + " Type:" + devE.GetType().Name + " Element name:" + (devE._AppObject != null ? devE._AppObject.Name : ""), "VisualElements");
                }
                else
                {
                    LogsTools.AddLogToFile("duplicated element Id:" + ve.Id.ToString() + " Type:" + ve.GetType().Name, "VisualElements");
                }
            }
        }


        /// <summary>
        /// Elements in elementsToDelete that are DeviceElements bound to an IPolon6000Element are
        /// never removed here; only the other elements are removed at the end. Elements owned by a
        /// device in Polon6000deleted are replaced in place by placeholders. Elements owned by a
        /// changed item's SecondDeviceElement become a placeholder when its DeviceElement is null,
        /// and otherwise a new element for that device. Only when both lists are empty are the
        /// Polon6000 elements in elementsToDelete turned into placeholders. In-place replacement
        /// keeps each element's list position.
        /// </summary>
        internal void DeleteElements(IEnumerable<VisualElement> elementsToDelete, List<AppObject> Polon6000deleted, List<Polon6000PreparedElement> Polon6000Changed)
        {
            var elements = new List<VisualElement>();
            // Contains in the next line uses the elements' Equals, so matching follows that
            // definition.
            var Polon6000Elements = elementsToDelete.Where(x => x is DeviceElement && ((DeviceElement)x)._AppObject is IPolon6000Element).Select(c => c as DeviceElement).ToList();
            elements = elementsToDelete.Where(x => !Polon6000Elements.Contains(x)).ToList();
            if (Polon6000deleted.Any())
            {
                foreach (AppObject appObj in Polon6000deleted)
                {
                    for (int i = 0; i < LVisulaElements.Count; i++)
                    {
                        if (LVisulaElements[i] is DeviceElement ve)
                        {
                            if (ve.ElementIsOwnedOfDevice(appObj))
                            {
                                LVisulaElements[i] = CreateEmptyVisualElement(LVisulaElements[i]);
                            }

                        }
                    }
                }
            }

            if (Polon6000Changed.Any())
            {
                // Elapsed milliseconds are written to the console only; the result does not depend
                // on them.
                System.Diagnostics.Stopwatch stopwatch1 = new System.Diagnostics.Stopwatch();
                stopwatch1.Start();
                foreach (Polon6000PreparedElement item in Polon6000Changed)
                {
                    for (int i = 0; i < LVisulaElements.Count; i++)
                    {
                        if (LVisulaElements[i] is DeviceElement ve)
                        {
                            if (ve.ElementIsOwnedOfDevice(item.SecondDeviceElement))
                            {

                                if (item.DeviceElement == null)
                                {
                                    LVisulaElements[i] = CreateEmptyVisualElement(LVisulaElements[i]);
                                }
                                else
                                {
                                    LVisulaElements[i] = ChangeVisualElement(LVisulaElements[i], item.DeviceElement);
                                }
                            }
                        }

                    }

                }
                Console.WriteLine("after actualise  change " + stopwatch1.ElapsedMilliseconds);
                stopwatch1.Stop();
            }
            // This branch runs only when no device was deleted or changed in the configuration.
            if (!Polon6000Changed.Any() && !Polon6000deleted.Any())
            {
                System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
                stopwatch.Start();
                if (elementsToDelete.Any(x => x is DeviceElement && ((DeviceElement)x)._AppObject is IPolon6000Element))
                {
                    for (int i = 0; i < LVisulaElements.Count; i++)
                    {
                        if (LVisulaElements[i] is DeviceElement ve && ve._AppObject is IPolon6000Element && elementsToDelete.Contains(LVisulaElements[i]))
                        {
                            LVisulaElements[i] = CreateEmptyVisualElement(LVisulaElements[i]); ;
                        }
                    }
                }
                Console.WriteLine("before remove all " + stopwatch.ElapsedMilliseconds);
            }
            // Removes only the elements that are not bound to Polon6000 devices.
            LVisulaElements.RemoveAll(x => elements.Contains(x));

            if (LVisulaElements != null)
            {
                // Runs last so replaced and surviving elements are checked for repeated Ids.
                RemoveDuplicatesVisualElements();
            }

        }

        /// <summary>
        /// Builds a new DeviceElement for appObj through VisualElementTools and copies geometry,
        /// Id, selection, order, transparency, angle and layer from old, so the new device takes
        /// the old element's place. Extra properties are copied only when old and new are both
        /// ImageDeviceElement or both ZoneElement. ChangeTypeProperty and Points are copied only
        /// when old has them, so otherwise the new element keeps its own values.
        /// </summary>
        internal VisualElement ChangeVisualElement(VisualElement old, AppObject appObj)
        {
            DeviceElement newElem = VisualElementTools.NewDeviceElement(appObj);
            newElem.AlignmentProperty = old.AlignmentProperty;
            newElem.Width = old.Width;
            newElem.Height = old.Height;
            newElem.Id = old.Id;
            newElem.IsDirectlySelected = old.IsDirectlySelected;
            newElem.Left = old.Left;
            newElem.Opacity = old.Opacity;
            newElem.RelativeHeight =old.RelativeHeight;
            newElem.RelativeLeft = old.RelativeLeft;
            newElem.RelativeTop = old.RelativeTop;
            newElem.RelativeWidth = old.RelativeWidth;
            newElem.Top = old.Top;
            newElem.RepositionProperty = old.RepositionProperty;
            newElem.SequenceNumber = old.SequenceNumber;
            newElem.Transparency = old.Transparency;
            newElem.Angle = old.Angle;
            if (old != null && newElem != null)
            {
                if (old is ImageDeviceElement && newElem is ImageDeviceElement)
                {
                    ((ImageDeviceElement)newElem).PasswordRequired = ((ImageDeviceElement)old).PasswordRequired;
                    if (((ImageDeviceElement)old).ChangeTypeProperty != null)
                    {
                        ((ImageDeviceElement)newElem).ChangeTypeProperty = ((ImageDeviceElement)old).ChangeTypeProperty;
                    }
                    ((ImageDeviceElement)newElem).WereSelected = ((ImageDeviceElement)old).WereSelected;
                }
                else if (old is ZoneElement && newElem is ZoneElement)
                {
                    if (((ZoneElement)old).ChangeTypeProperty != null)
                    {
                        ((ZoneElement)newElem).ChangeTypeProperty = ((ZoneElement)old).ChangeTypeProperty;
                    }
                    ((ZoneElement)newElem).LOrders = ((ZoneElement)old).LOrders;
                    ((ZoneElement)newElem).OpacityInAlarm = ((ZoneElement)old).OpacityInAlarm;
                    ((ZoneElement)newElem).PasswordRequired = ((ZoneElement)old).PasswordRequired;
                    if (((ZoneElement)old).Points != null)
                    {
                        ((ZoneElement)newElem).Points = ((ZoneElement)old).Points;
                    }
                    ((ZoneElement)newElem).WereSelected = ((ZoneElement)old).WereSelected;
                }
            }
            newElem.LayerNb = old.LayerNb;
            
            return newElem;
        }

        /// <summary>
        /// Creates a NotExistedDeviceElement placeholder with the same geometry, Id, layer and
        /// order as old. For an ImageDeviceElement or ZoneElement with a device, it also records
        /// the device's name. For an IPolon6000Element it records the DeviceType too, stored as ""
        /// when that type is null or empty.
        /// </summary>
        internal VisualElement CreateEmptyVisualElement(VisualElement old)
        {
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            NotExistedDeviceElement newElem = new NotExistedDeviceElement();
            newElem.AlignmentProperty = old.AlignmentProperty;
            newElem.Width = old.Width;
            newElem.Height = old.Height;
            newElem.Id = old.Id;
            newElem.IsDirectlySelected = old.IsDirectlySelected;
            newElem.LayerNb = old.LayerNb;
            newElem.Left = old.Left;
            newElem.Opacity = old.Opacity;
            newElem.RelativeHeight =old.RelativeHeight;
            newElem.RelativeLeft = old.RelativeLeft;
            newElem.RelativeTop = old.RelativeTop;
            newElem.RelativeWidth = old.RelativeWidth;
            newElem.Top = old.Top;
            newElem.RepositionProperty = old.RepositionProperty;
            newElem.SequenceNumber = old.SequenceNumber;
            newElem.Transparency = old.Transparency;
            newElem.Angle = old.Angle;
            if (old is ImageDeviceElement || old is ZoneElement)
            {
                AppObject appObject = null;
                if (old is ImageDeviceElement)
                {
                    appObject = ((ImageDeviceElement)old)._AppObject;
                }
                else if (old is ZoneElement)
                {
                    appObject = ((ZoneElement)old)._AppObject;
                }
                if (appObject != null && appObject != null && newElem != null)
                {
                    newElem.OldDeviceName = appObject.Name;
                    if(appObject is IPolon6000Element)
                    {
                        if(String.IsNullOrEmpty(((IPolon6000Element)appObject).DeviceType))
                        {
                            newElem.OldDeviceType = "";
                        }
                        else
                        {
                            newElem.OldDeviceType = ((IPolon6000Element)appObject).DeviceType;
                        }
                    }

                }
            }
 
            // Elapsed time goes to the console only.
            Console.WriteLine("create empty "+ stopwatch.ElapsedMilliseconds);
            stopwatch.Stop();
            return newElem;
        }


        /// <summary>
        /// Rebuilds synoptic tables on shown copies only.
        /// </summary>
        internal void UpdateSynopticTables()
        {
            var action = PanelActions.GetRegenarateSynopticTableAction();
            OnShownPanelsDo(action);
        }

        /// <summary>
        /// PanelActions takes the layer number first and the element Id second, the reverse of this
        /// method's parameters.
        /// </summary>
        internal void ChangeLayerNb(long VisualelementId, SByte layerNb)
        {
            var action = PanelActions.GetChangeLayerNbAction(layerNb, VisualelementId);
            OnShownPanelsDo(action);
            OnThisDo(action);
        }


        internal void ChangeOpacity(long elementId, double opacity)
        {
            var action = PanelActions.GetChangeOpacityAction(opacity, elementId);
            OnShownPanelsDo(action);
            OnThisDo(action);
        }

        /// <summary>
        /// Trigger and variable updates reach shown copies only.
        /// </summary>
        internal void DeleteTrigger(long triggerId)
        {
            var action = PanelActions.GetDeleteTriggerAction(triggerId);
            OnShownPanelsDo(action);
        }

        internal void ChangeTrigger(DorsaTor.Essential.Trigger trigger)
        {
            var action = PanelActions.GetChangeTriggerAction(trigger);
            OnShownPanelsDo(action);
        }

        internal void ChangeVariable(NumericVariableBase variable)
        {
            var action = PanelActions.GetChangeVariableAction(variable);
            OnShownPanelsDo(action);
        }

        internal void UpdateCompositionVirtualZone(Dictionary<long, long> dict)
        {
            Action<VirtualZone> action = PanelActions.GetUpdateCompositionVirtualZoneAction(dict);
            OnShownPanelsDo(action);
            OnThisDo(action);
        }

        /// <summary>
        /// Blinks matching alarm buttons on shown copies and on this instance.
        /// </summary>
        internal void BlinkAlarmButton(long panelId)
        {
            Action<AlarmButtonElement> action = PanelActions.BlinkAlarmButton(panelId);
            OnShownPanelsDo(action);
            OnThisDo(action);
        }

        /// <summary>
        /// Runs the action on every element of type T in each panel that ShownPanels lists under
        /// this panel's Id. Methods that call only this change displayed copies; those that also
        /// call OnThisDo change this stored instance too.
        /// </summary>
        private void OnShownPanelsDo<T>(Action<T> action)
        {
            foreach (var sp in ShownPanels.Instance[this.Id])
            {
                foreach (T element in sp.GetElementsOfType<T>())
                {
                    action.Invoke(element);
                }
            }
        }

        /// <summary>
        /// Runs the action on this instance's own elements of type T.
        /// </summary>
        private void OnThisDo<T>(Action<T> action)
        {
            foreach (T element in GetElementsOfType<T>())
            {
                action.Invoke(element);
            }
        }

        /// <summary>
        /// Проверяет панель на наличие AppObject с указанным идентификатором.
        /// </summary>
        /// <param name="idOfAppObject"></param>
        /// <returns>true при наличии таких элементов на панели</returns>
        public bool HasDeviceElementWithAppObject(long idOfAppObject)
        {
            // Elements with a null _AppObject are skipped, so they never match.
            return GetElementsOfType<DeviceElement>().Exists(x => x._AppObject != null && x._AppObject.Id == idOfAppObject);
        }

        public bool HasVisualElement(long id)
        {
            return LVisulaElements.Exists(x => x.Id == id);
        }

        public bool HasVisualElementOfType<T>()
        {
            return LVisulaElements.Exists(x => x is T);
        }

        /// <summary>
        /// Returns a new list of the elements assignable to T, in list order. The cast through
        /// object lets T be an interface or any unconstrained type, and because the list is new,
        /// callers can iterate it even if the panel's list is replaced.
        /// </summary>
        public List<T> GetElementsOfType<T>()
        {
            List<T> res = new List<T>();

            foreach (var ve in LVisulaElements)
            {
                if (ve is T)
                {
                    res.Add((T)(object)ve);
                }
            }
            return res;
        }

        /// <summary>
        /// Takes the caller's list instance as is, without copying or removing duplicates; passing
        /// null makes the next read create an empty list.
        /// </summary>
        public void SetStateOfVisualElementsDirectly(List<VisualElement> vElements)
        {
            LVisulaElements = vElements;
        }

        /// <summary>
        /// Размеры панели в пикселях
        /// </summary>
        public Proportions ProportionsOfBackground
        {
            get
            {
                // Reads the image file's size on every access through PixelSize.
                System.Drawing.Size size = PixelSize;
                return new Proportions(size.Width, size.Height);
            }
        }

        private ClientType owner;
        /// <summary>
        /// Панель какого типа должен открывать ПК 
        /// </summary>
        public ClientType Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }
    }

    /// <summary>
    /// Label for a display element: Name and ToString both return the description, for example
    /// "Camera [Lobby] " with a trailing space.
    /// </summary>
    public class DisplayElementWithPanelName
    {
        public string Name
        {
            get
            {
                return ToString();
            }
        }
        public string description { get; set; }

        private long displayElementId;
        public long DisplayElementId
        {
            get { return displayElementId; }
            set
            {
                displayElementId = value;
            }
        }


        /// <summary>
        /// Stores the element's Id and builds the description from the given name and the panel's
        /// name in brackets.
        /// </summary>
        public DisplayElementWithPanelName(VisualElement ve, Panel p, string displayElementName)
        {
            DisplayElementId = ve.Id;
            description = displayElementName + " [" + p.Name + "] ";
        }

        public override string ToString()
        {
            return description;
        }
    }
}
