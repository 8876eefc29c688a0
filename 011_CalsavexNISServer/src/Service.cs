namespace Calsavex.NIS.Server
{
    using global::Server.Core;
    using System.ComponentModel;
    using System.ServiceProcess;
    using System.Threading;
    using Utilities;

    public class Service : ServiceBase
    {
        private TorlarenServer _server;
        private Thread _worker;

        public Service()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            _server = new TorlarenServer();
            // OnStart has to return for the service control manager to report the service as
            // running, so the blocking server loop runs on its own thread.
            _worker = new Thread(_server.Start); 
            _worker.Start();
        }

        protected override void OnStop()
        {
            LogsTools.AddLogToFile(string.Format("On Stop ExitCode:{0} ServiceHandle:{1}", ExitCode, ServiceHandle));

            if (_server.IsServerActive)
            {
                _server.Stop();
            }

            // Blocks until _server.Start returns, so the service is only reported stopped once the
            // server loop has actually ended.
            _worker.Join();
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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        { 
            this.ServiceName = "TORLARENService";
        }

        #endregion
        
        private readonly IContainer components = null;
    }
}
