/*
 * Registers the executable as an automatically starting service that runs under the LocalSystem
 * account. Before installation, the display name and description are translated using the language
 * named in Config\language.xml beside the installed assembly. Any failure in that lookup is
 * swallowed, and the finally block applies whatever values were reached, so the English defaults
 * remain where the lookup failed.
 */
namespace Calsavex.NIS.Server
{
    using Common;
    using System;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.ServiceProcess;
    using Translation;

    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        private void ProjectInstaller_BeforeInstall(object sender, InstallEventArgs e)
        {
            // These English texts also serve as the keys looked up in the translation dictionary.
            var ServiceName = "TORLAREN Service";
            var ServiceDescription = "Visualization and integration software for security systems";

            try
            {
                if (Context.Parameters.ContainsKey("AssemblyPath"))
                {
                    var fullpath = Context.Parameters["AssemblyPath"];
                    // Keeps everything up to and including the last backslash: "C:\App\Server.exe"
                    // gives "C:\App\". With no backslash the index is -1, the result is empty, and
                    // the paths below become relative.
                    var workpath = fullpath.Substring(0, fullpath.LastIndexOf('\\') + 1);

                    var langpath = workpath + "Lang\\"
                        + Loader.Load<LanguageName>(workpath + "Config\\language.xml", null) + ".lang";

                    var translations = Loader.Load<TranslationDictionary>(langpath, null);

                    // If the description lookup fails after this line, the name stays translated
                    // while the description keeps its English default.
                    ServiceName = translations[ServiceName];
                    ServiceDescription = translations[ServiceDescription];
                }
            }
            catch (Exception) { }
            finally 
            {
                serviceInstaller.DisplayName = ServiceName;
                serviceInstaller.Description = ServiceDescription;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.serviceProcessInstaller = new ServiceProcessInstaller();
            this.serviceInstaller = new ServiceInstaller();
            // 
            // serviceProcessInstaller
            // 
            this.serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller.Password = null;
            this.serviceProcessInstaller.Username = null;
            // 
            // serviceInstaller
            // 
            this.serviceInstaller.ServiceName = "TORLARENService";
            this.serviceInstaller.StartType = ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new Installer[] {
            this.serviceProcessInstaller,
            this.serviceInstaller});
            this.BeforeInstall += new InstallEventHandler(this.ProjectInstaller_BeforeInstall);
        }

        #endregion

        private readonly IContainer components = null;

        private ServiceProcessInstaller serviceProcessInstaller;
        private ServiceInstaller serviceInstaller;
    }
}
