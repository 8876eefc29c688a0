/*
 * Starts the server under the Windows service controller or directly in this process, depending on
 * whether the session is interactive, and sends failures to the file log. Exceptions thrown during
 * startup are caught here, while exceptions escaping other threads reach the unhandled-exception
 * handler.
 */
namespace Calsavex.NIS.Server
{
    using global::Server.Core;
    using System;
    using System.ServiceProcess;
    using Utilities;

    static class Program
    {
        /// <summary>
        /// The main entry point for the service.
        /// </summary>
        static void Main()
        {
            try
            {
                // Registered before anything else starts, so exceptions from threads created
                // later, including the service worker thread, are still logged.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                ServiceBase[] servicesToRun;

                // A non-interactive session means the service controller launched the process;
                // otherwise the server is started directly, such as from a console.
                if (!Environment.UserInteractive)
                {
                    servicesToRun = new ServiceBase[]
                    {
                        new Service()
                    };
                        
                    ServiceBase.Run(servicesToRun);
                }
                else
                {
                    var server = new TorlarenServer();
                    server.Start();
                }
            }
            catch (Exception exception)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Global: " + exception.StackTrace, exception);
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var message = string.Empty;

            if (e.ExceptionObject != null)
            {
                message = e.ExceptionObject.ToString();

                // Objects that are not Exception instances have no inner exceptions, so only their
                // text is logged.
                if (e.ExceptionObject is Exception)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions("Server Error: " + message, (Exception)e.ExceptionObject);
                }
                else
                {
                    LogsTools.AddLogToFile("Server Error: " + message);
                }
            }
        }
    }
}
