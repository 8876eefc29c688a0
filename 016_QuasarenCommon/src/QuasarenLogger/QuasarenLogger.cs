/*
 * Provides one shared instance holding two section loggers, System and Video. Both write through
 * the same file logger to logs.txt in Paths.LogDirectory.
 */
using Quasaren.Common.Static;
using Seldelor.Utilities.Logger;

namespace Quasaren.Common.QuasarenLogger
{
    public class QuasarenLogger
    {
        public static string[] SupportedSections = new string[] {
           "System",
           "Video",
        };

        /// <summary>
        /// Static field initializers run before the static constructor body, so this engine already
        /// exists when the private constructor hands it to both sections.
        /// </summary>
        static IFileLogger logEngine = new FileLogger(Paths.LogDirectory) { LogFileName = "logs.txt" };

        public static QuasarenLogger Instance { get; private set; }

        static QuasarenLogger()
        {
            Instance = new QuasarenLogger();
        }

        private QuasarenLogger()
        {
            System = new SectionLogger("System", logEngine, new LogSection());
            Video = new SectionLogger("Video", logEngine, new LogSection());
        }

        public SectionLogger System { get; private set; }

        public SectionLogger Video { get; private set; }
    }
}
