/*
 * Base for configuration updaters. A subclass is built with the configuration and log directories,
 * and optionally a release version. A caller checks RequiresUpdate with the stored configuration
 * version and, when it is true, calls PerformUpdate. Load and Log build their paths by plain
 * string concatenation, so each directory must already end with a separator.
 */
using System;
using System.IO;
using Calsavex.NIS.Common;

namespace Server.Core.ConfigurationUpdater
{
    public abstract class ConfigurationUpdaterBase : IUpdater
    {
        #region Fields        

        private readonly string _configurationDirectory;
        private readonly string _logDirectory;
        private Version _releaseVersion;

        #endregion

        #region Abstract methods

        /// <summary>
        /// Perform update.
        /// </summary>
        /// <param name="version">Configuration version.</param>
        /// <returns>True if succeeded; otherwise false.</returns>
        public abstract bool PerformUpdate(Version version);

        #endregion

        #region Constructors

        protected ConfigurationUpdaterBase(string configurationDirectory, string logDirectory)
        {
            _configurationDirectory = configurationDirectory;
            _logDirectory = logDirectory;
        }

        protected ConfigurationUpdaterBase(string configurationDirectory, string logDirectory, Version releaseVersion)
        {
            _configurationDirectory = configurationDirectory;
            _logDirectory = logDirectory;
            _releaseVersion = releaseVersion;
        }
        #endregion

        #region Properties

        public string ConfigurationDirectory
        {
            get { return _configurationDirectory; }
        }

        public Version ReleaseVersion
        {
            get { return _releaseVersion; }
            // Lets a subclass built without a release version set one later.
            protected set { _releaseVersion = value; }
        }

        #endregion

        public virtual bool RequiresUpdate(Version version)
        {
            return version < _releaseVersion;
        }

        /// <summary>
        /// Reads the file named after the full type name, so a type Foo.Bar is read from
        /// ConfigurationDirectory + "Foo.Bar.xml".
        /// </summary>
        protected T Load<T>()
        {
            return Loader.LoadCore<T>(ConfigurationDirectory + typeof(T).ToString() + ".xml");
        }

        protected T Load<T>(string fileName)
        {
            return Loader.LoadCore<T>(ConfigurationDirectory + fileName);
        }

        /// <summary>
        /// Each call opens log.txt, appends one line tagged with a timestamp and the concrete class
        /// name, then closes it. File.AppendText creates the file if it is missing.
        /// </summary>
        protected void Log(string message)
        {
            using (StreamWriter w = File.AppendText(_logDirectory + @"log.txt"))
            {
                w.WriteLine(DateTime.Now.ToString() + " [" + GetType().Name + "] " + message);
            }
        }
    }
}
