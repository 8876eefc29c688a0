using System.Reflection;
using Quasaren.CalviMex.CommonInterfaces;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces;

namespace Quasaren.Common
{
    public static partial class Root
    {
        /// <summary>
        /// Takes the overlay text that remote servers send (the POS engine).
        /// </summary>
        public static IPosTextStream IPosText { get; set; }

        /// <summary>
        /// Stores the images of analytics events (face snapshots) that remote servers send.
        /// </summary>
        public static IEventImagesModule EventsImagesModule { get; set; }

        /// <summary>
        /// True when this process is one of the product's own applications, not a host that
        /// only embeds its devices.
        /// </summary>
        public static bool IsQuasarenApplication()
        {
            switch (ModeRun)
            {
                case ApplicationMode.Client:
                case ApplicationMode.Server:
                case ApplicationMode.Standalone:
                case ApplicationMode.IPTool:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The name of the running program and the product version, e.g. "Server 1.54.1".
        /// </summary>
        public static string AppNameWithVersion
        {
            get
            {
                string name = Assembly.GetEntryAssembly()?.GetName().Name ?? ModeRun.ToString();
                return name + " " + Static.Version.GetVersion();
            }
        }
    }
}
