/*
 * Plays back a base camera's recordings, taking its QuasarenId at construction. PlayableFillDay
 * asks the reader to fill one day's record index, then copies that day's hours into CurrentDay
 * whether filling worked or failed. A failure keeps the exception text for ErrorMessage, releases
 * the reader and returns -1. Network send and receive are not supported and throw.
 */
using System;
using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Net;
using Quasaren.Common.Static;
using Quasaren.Common.Base.Time;
using Quasaren.Common;
using Quasaren.FileSystem.Recorder;
using Quasaren.Common.Base;
using Quasaren.Common.Interfaces;

namespace Quasaren.Devices.VirtualCamera
{
    public class SVirtualCamera : VirtualCamera
    {
        private string errorMessage = "";

        public SVirtualCamera()
        {

        }

        /// <summary>
        /// Initialize is virtual and does nothing in this class. bCamera must be non-null, because
        /// its QuasarenId is read.
        /// </summary>
        public SVirtualCamera(ICamera bCamera) : base(bCamera)
        {
            Initialize();
            QuasarenId = bCamera.QuasarenId;
        }

        /// <summary>
        /// With onlyCache the day that CurrentDay returns is filled; otherwise a fresh Day is
        /// filled, so earlier contents are not reused.
        /// </summary>
        public override int PlayableFillDay(DateTime date, bool onlyCache)
        {
            Day dayDir = CurrentDay;
            if (!onlyCache)
                dayDir = new Day();
            try
            {
                dayDir.DayStamp = date;
                // The reader's count is returned, but the finally block still runs before the
                // caller gets it.
                return Reader.FillDay(date, ref dayDir, onlyCache);
            }
            catch (Exception ex)
            {

                // The text stays until the next failure; a later success does not clear it.
                errorMessage = ex.ToString();
                
                 Reader.Release();
            }
            finally
            {
                // Runs on success and failure alike, so after a failed fill CurrentDay takes
                // whatever hours dayDir holds at that point.
                CurrentDay.DayStamp = date;
                HideDailyRecordsOnPlayer(ref dayDir);

                CurrentDay.Hours = dayDir.Hours;
            }
            return -1;
        }

        public override string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
        }

        public override ReturnCode SendO(object o, ref object sender, ref IClient client)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override ReturnCode ReceiveO(object o, ref IClient client)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void Initialize()
        {
        }
    }
}
