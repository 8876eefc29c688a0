/*
 * Declares a POS engine contract. Packages are updated and cleared per address string, and entries
 * are listed and looked up by integer id. Export calls turn stored text into lines and subtitle
 * times. Several members pass or return object, so callers must cast results to whatever type the
 * implementation actually uses.
 */
using System.Collections.Generic;

namespace Quasaren.Common.Interfaces
{
    public interface IPosEngine
    {
        void UpdatePosPackage(object answer, string ip);
        object GetPosList();
        object GetPosByQuasarenId(int id);
        object IsMyId(int id);
        int GetLineCount();
        void SetLineCount(int i);
        void SaveConfig();

        //Export
        PosListView GetPosTextFromDB(System.DateTime CurrentTime, long IcameraId);
        string GetExportedLine(System.DateTime Time, int IsPosnet);
        bool ExportIsTransactionExport();
        int ExportIsPosnet();
        void SetExportIsPosnet(int exportIsPosnet);
        System.DateTime GetNextSubtitleTime(System.DateTime actual);
        System.DateTime GetExportActualSubtitlesTime(System.DateTime actual);
        System.DateTime GetExportActualTime();
        void SetExportIsNotTransactionExport();
        void SetExportIsTransactionExport();
        void SetScenario(int scen);
        int GetScenario();
        /// <summary>
        /// Each parser takes a raw string; the video analytics parser returns a list of strings
        /// instead of a single string.
        /// </summary>
        string Pos_parser(string o);
        string Thermal_parser(string o);
        string ANPRParser_forExport(string o);
        List<string> VideoAnalytics_Parser(string o);
        bool UpdateCameraSubtitlesToAVIExport(int CameraId, System.DateTime ExportFrom, System.DateTime ExportTo);
        System.Drawing.Color HeaderlineColor { get; set; }
        void ClearPosList(string ip);
        /// <summary>
        /// SetColor and GetColor form a second colour accessor pair next to the HeaderlineColor
        /// property.
        /// </summary>
        void SetColor(System.Drawing.Color c);
        System.Drawing.Color GetColor();
    }
}
