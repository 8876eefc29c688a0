using System.Collections.Generic;
using Quasaren.Common.Base;
using Quasaren.Common.Base.Motion;
using Quasaren.Common.Base.Schedule;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Interfaces.Decoder;
using Quasaren.Common.Interfaces.NBuffer;
using System.Drawing;

namespace Quasaren.Common.Interfaces.Devices
{
    /// <summary>
    /// Interface of a Camera
    /// </summary>
    public interface ICamera : IChannel, IQuasarenObject, IInit
    {
        /// <summary>
        /// Connection state of the camera; InitCamera is called periodically to refresh it.
        /// </summary>
        ECameraState State { get; }
        /// <summary>
        /// Spe³nia okresow¹ dla kamery temu
        /// Sprawdza stan kamery, reaguje na zdarzenia
        /// </summary>
        ReturnCode InitCamera();
        /// <summary>
        /// Starts or stops the live stream; the ReturnCode gives the result.
        /// </summary>
        ReturnCode PlayLive();
        ReturnCode StopLive();
        
        List<MotionRegion> MotionRegions { get; }
        MotionZone[] MotionZones { get; }
        Analytics[] Analytics { get; set; }
        ThermalAnalytics[] Thermal { get; set; }
        /// <summary>
        /// Numer kamery w urz¹dzeniu
        /// </summary>
        int Number { get; }
        /// <summary>
        /// Usuwa obiekt z listy urz¹dzeñ w której siê znajduje
        /// </summary>
        void Delete();
        /// <summary>
        /// Buffor jest u¿ywany w podgl¹dzie live, a tak¿e jest
        /// przekaŸnikiem miêdzy odczytem a rejestracj¹
        /// </summary>
        INBuffer2 DataBuffer { get; }
        /// <summary>
        /// Recorder that writes this camera's buffer; RecorderSettings holds its stream recording
        /// options.
        /// </summary>
        IRecorder Record { get; set; }
        StreamRecordingSettings RecorderSettings { get; set; }
        /// <summary>
        /// Zwraca czy podgl¹d jest normalnym odczytem czy playbackiem,
        /// jest to wa¿ne przy wykorzystaniu licencji
        /// </summary>
        bool IsPlayback { get; }
        /// <summary>
        /// U¿ywane razem z "licencj¹", w przypadku ma³ej iloœci stanowisk przegl¹dania,
        /// mo¿na wypozyczyc licencje na 30min, wy³¹czyc stanowisko i w³¹czyæ ponownie co 30min.
        /// Wartoœæ jest ustawiana i kopiowana programach (DeviceCopy() i wszêdzie redundantnie)
        /// </summary>
        bool IsWatching { get; set; }
        /// <summary>
        /// Permanentnie flaga jest wy³¹czana w wielu dzard,
        /// ustawiania jest w dodawaniu kamery, obiekcie Camera,Schedule
        /// wyrzuca zdarzenia na poziomie Log'a, nie wiem czy ma zwi¹zek z rejestracj¹,
        /// dopisany do DeviceInfo, w wi¹kszosci przypadkow sprawdzany ¿e fix==true
        /// </summary>
        /// <remarks>
        /// U¿ywana jest przy tworzeniu Mask w Viewer'ach kt³ore maj¹ po³¹czenie
        /// </remarks>
        bool IsSequence { get; set; }

        /// <summary>
        /// Jeœli true nie jest przetwarzane PAK, nie wyrzuca
        /// zdarzeñ, jest tymczasowa (nie persystowana)
        /// 
        /// </summary>
        bool IsDisabled { get; set; }
        /// <summary>
        /// Stan Panic
        /// Opcja globalna dla urz¹dzenia skutecznoœæ tego parametru zale¿y
        /// od producenta i modelu ró¿ni siê w ró¿nych przypadkach
        /// { D-5xx,H5xx,D2xx, E2xx, ... }
        /// </summary>
        bool IsPanic { get; }
        /// <summary>
        /// Stan Motiona
        /// </summary>
        bool IsMotion { get; }
        /// <summary>
        /// Stan Thermal
        /// </summary>
        bool IsThermalDetected { get; }
        /// <summary>
        /// Stan Analytics
        /// </summary>
        bool IsAnalyticDetected { get; }

        /// <summary>
        /// Stan komunikacji, niezbedny do detekcji niesprawnoœci    
        /// </summary>
        /// <remarks>
        /// Flaga ustawiana jest w przypadku otrzymania jakiejkolwiek ramki RTP/TCP
        /// i resetowana w wielu dzard-ach
        /// </remarks>
        bool IsComunicate { get; }
        /// <summary>
        /// Flaga trwa³a, ka¿ay Iplay = yes ju¿ zwraca "true",
        /// nie jest persystowana
        /// </summary>
        bool IsFixed { get; }
        /// <summary>
        /// Stan alarmu
        /// </summary>
        bool IsAlarm { get; }
        /// <summary>
        /// Schedule jest uzywany przez RecordingMode == RecordingMode.Schedule
        /// </summary>
        Schedule Schedule { get; set; }
        /// <summary>
        /// Latest key frame, so a new viewer can start decoding at once without waiting for the
        /// next key frame.
        /// </summary>
        IDataItem GetLastVideoKeyFrame();
        /// <summary>
        /// parametr sygnalizuje opracowanie widoku OverView
        /// </summary>
        bool IsInFilter { get; set; }

        /// <summary>
        /// Returns false if the buffer size could not be set.
        /// </summary>
        bool SetBufforSize(int size);
        /// <summary>
        /// Links the main stream and its lower-resolution split-view stream; IsDivisionStream tells
        /// which one this is.
        /// </summary>
        ICamera StreamMain { get; set; }
        ICamera StreamDivision { get; set; }

        CameraStreamMode CameraStreamMode { get; set; }
        bool IsDivisionStream { get; }
        bool HasDivisionStream { get; }
        /// <summary>
        /// Areas blanked out of the picture, given as floating-point rectangles.
        /// </summary>
        List<RectangleF> MaskRectangles { get; set; }
        AspectRatio VideoAspectRatio { get; set; }
    
        /// <summary>
        /// Raises an alarm on this camera.
        /// </summary>
        void ActivateAlarm();
        /// <summary>
        /// Makes a virtual channel for playback or export so the live channel is not disturbed.
        /// </summary>
        IVirtualCamera CreatePlaybackChannel();
        IVirtualCamera CreateExportChannel();
    }
}
