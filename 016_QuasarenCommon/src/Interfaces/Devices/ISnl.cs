/*
 * Camera control contract grouping presets, tracks, scans, tours, an idle action and a timer.
 * Presets, tracks and scans follow one pattern: an available list, a current list, a Run by name
 * and a Remove by integer id. A preset is added in one call, while tracks and scans are recorded
 * in two steps with AddBegin and AddEnd. A tour is built with TourAddStart, then TourAddPreset
 * calls that each give a preset id and a time string, then TourAddEnd. Tours are run and removed
 * as Tour objects rather than by name or id, and GetTourList returns nothing while the Tours
 * property holds the Tour list.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using Quasaren.Common;
using System.Windows.Forms.Design;


namespace Quasaren.Common.Interfaces.Devices
{
    public interface ISnl
    {
        /// <summary>
        /// /Determines whether the specific camera is Samsung. If it is, true
        /// </summary>
        bool IsSnl { set; get; }

        //functions that are common 
        void RemovePreset(int id);
        List<string> GetAvailablePresetList();
        void AddPreset(string presetName, string presetId);
        List<string> GetPresetList();
        void RunPreset(string presetName);
        

        // funkcje dla Trackingu
        void RemoveTrack(int id);
        List<string> GetAvailableTrackList();
        void AddBeginTrack(string trackId);
        void AddEndTrack(string trackName, string trackId);
        List<string> GetTrackList();
        void RunTrack(string trackName);

        // funkcje dla Scanu
        void RemoveScan(int id);
        List<string> GetAvailableScanList();
        void AddBeginScan(string scanId);
        void AddEndScan(string scanName, string scanId);
        List<string> GetScanList();
        void RunScan(string scanName);

        //funkcje dla tourow
        List<string> GetAvailableTourList();
        void GetTourList();
        void RunTour(Tour tour);
        void RemoveTour(Tour tour);
        void TourAddStart(string tourId);
        void TourAddPreset(string tourId, string presetId, string time);
        void TourAddEnd(string tourId, string tourName);
        void SetNorthPosition();
        /// <summary>
        /// Timer data is kept as five separate string lists rather than one record type, and the
        /// helper methods that follow also take and return strings.
        /// </summary>
        List<string> timerList { get; set; }
        List<string> beginTime { get; set; }
        List<string> endTime { get; set; }
        List<string> typeTime { get; set; }
        List<string> valueTime { get; set; }
        bool TimerIsOnce { get; set; }
        DateTime TimerDateTime { get; set; }
        bool GetTimer();
        void SetTime(string isOnce, string isEnable, DateTime time);
        void UpdateTimerRawLists();
        string NameToInt(string type, string p);
        string TypeToInt(string p);
        string SecToHourMin(string sec);
        string HourMinToSec(string time);
        string TimerTypeAndName(string type, string value);
        void IdleRun(int functionNumber, string itemName, int timeDelay);
        void IdleOn();
        void IdleOff();
        List<Tour> Tours { get; set; }

    }
}
