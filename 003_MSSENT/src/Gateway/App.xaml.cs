/*
 * Sends every exception left unhandled in the application domain to one shared NLog logger at
 * Fatal level.
 */
using System;
using NLog;

namespace MS.SENT.Gateway
{
    public partial class App : System.Windows.Application
    {
        public static Logger AppLogger = LogManager.GetCurrentClassLogger();

        static App()
        {
            AppDomain.CurrentDomain.UnhandledException += (e, i)
                => AppLogger.Log(NLog.LogLevel.Fatal, (Exception) i.ExceptionObject);
        }
    }
}
