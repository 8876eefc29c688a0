/*
 * Manual timing checks. DoTests waits ten seconds, then times how long it takes to add a thousand
 * copies of one device alarm log to the Kernel and writes the elapsed milliseconds to the log
 * file.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Utilities;

namespace Calsavex.NIS.Common
{
    public class Tests
    {
        public static void DoTests()
        {
            Thread.Sleep(10000);

            DoEventSpeedTests();
        }

        /// <summary>
        /// Runs DoTests on a thread-pool task and returns at once, so its exceptions are not seen
        /// by the caller.
        /// </summary>
        public static void DoTestsAsync()
        {
            Task.Run(DoTests);
        }

        public static void DoEventSpeedTests()
        {
            // Timing starts before the partition and the log are built, so their construction is
            // counted. The same log instance is added on every pass.
            DateTime start = DateTime.Now;
            AppObject partition = new Partition("Partition 1", 0, 1);
            Log log = new DeviceLog(LogType.DeviceAlarmActive, partition, partition.Name, "Test event, Test event, Test event, Test event, Test event, Test event, Test event, Test event, Test event, Test event, Test event", DateTime.Now, true);

            for (int i = 0; i < 1000; i++)
            {
                Kernel.Instance.AddLog(log);
            }

            LogsTools.AddLogToFile("Event test time (miliseconds): " + (long)(DateTime.Now - start).TotalMilliseconds);
        }

        public static void DoLinearFunctionsTests()
        {
            List<PointD> points1 = new List<PointD>() { new PointD(-1, -12), new PointD(0, 4), new PointD(1, 7), new PointD(2, 7) };
            LinearFunctions functions = new LinearFunctions(points1);

            double[] xValues1 = { -3, -1, -0.5, 0, 1, 1.5, 2, 3 };
        }
    }
}
