namespace TorvoTo.InterfaceDrivers.Kvaser
{
    using System;
    using canlibCLSNET;
    using TorvoTo.InterfaceDrivers.Common;
    using NLog;

    /// <summary>
    /// Kvaser related exception
    /// </summary>
    public class KvaserException : Exception
    {
        /// <summary>
        /// Shared by every instance and set once in the static constructor, before any constructor
        /// logs.
        /// </summary>
        private static readonly Logger Logger;

        /// <summary>
        /// Gets the exception that happened in the case of an exception because the custom logger failed
        /// </summary>
        public Exception LoggerException { get; private set; }

        /// <summary>
        /// Gets a descriptive message about the internal issue that also provides detail about the exception.
        /// This message is designed to be presented to the user
        /// </summary>
        public string InnerMessage
        {
            get
            {
                string retMessage;
                // InnerCode is cast straight to canStatus, so InterfaceError values must match the
                // library's status numbers for the text to match the code.
                Canlib.canGetErrorText( ( Canlib.canStatus )InnerCode, out retMessage );
                return retMessage;
            }
        }

        /// <summary>
        /// Gets the code for the underlying issue
        /// </summary>
        public InterfaceError InnerCode { get; private set; }

        /// <summary>
        /// Initializes the logger for this exception
        /// </summary>
        static KvaserException() => Logger = LogManager.GetLogger( typeof( KvaserException ).FullName );

        /// <summary>
        /// Creates a Kvaser Interface exception
        /// </summary>
        /// <param name="factory">Flag to initialize the logger but not actually log an exception</param>
        public KvaserException(bool factory = false)
        {
            // Logging failures are kept in LoggerException rather than thrown, so building this
            // exception never raises a second exception.
            try
            {
                // With the factory flag the logger is only initialized, and nothing is logged.
                if ( !factory )
                    Logger.Error( "Failed to create exception. Exception not passed into factory" );
            }
            catch ( Exception e )
            {
                LoggerException = e;
            }
        }

        /// <summary>
        /// Creates a Kvaser Interface exception
        /// </summary>
        /// <param name="message">Description of the exception</param>
        /// <param name="canInterface">CAN Interface that the exception occurred on (Optional)</param>
        public KvaserException(string message, KvaserCanInterface canInterface = null)
            : base( message )
        {
            try
            {
                // An empty string stands in for a missing interface so the log format stays the
                // same with or without one.
                Logger.Error( "Exception: {0} CanInterface: {1}", message, canInterface == null ? string.Empty : $"[{canInterface.ToString()}]" );
            }
            catch ( Exception e )
            {
                LoggerException = e;
            }
        }

        /// <summary>
        /// Creates a Kvaser Interface exception
        /// </summary>
        /// <param name="message">Description of the exception</param>
        /// <param name="inner">The Exception object that caused this to be raised</param>
        public KvaserException(string message, Exception inner)
            : base( message, inner )
        {
            try
            {
                Logger.Error( "Exception: {0}", message );
            }
            catch ( Exception e )
            {
                LoggerException = e;
            }
        }

        /// <summary>
        /// Creates a Kvaser Interface exception
        /// </summary>
        /// <param name="message">Description of the exception</param>
        /// <param name="innerCode">The Error Code that caused this to be raised</param>
        /// <param name="canInterface">CAN Interface that the exception occurred on (Optional)</param>
        /// <param name="inner">The Exception object that caused this to be raised</param>
        public KvaserException(string message, InterfaceError innerCode, KvaserCanInterface canInterface = null, Exception inner = null)
            : base( message, inner )
        {
            try
            {
                // InnerCode is set before logging because InnerMessage reads it to look up the
                // library's text.
                InnerCode = innerCode;
                // If the text lookup or logging throws, InnerCode is already set, and the failure
                // is kept in LoggerException.
                Logger.Error( "Exception: {0} Kvaser Message: {1}({2}) CanInterface: {3}", message, InnerMessage, innerCode, canInterface == null ? string.Empty : $"[{canInterface.ToString()}]" );
            }
            catch ( Exception e )
            {
                LoggerException = e;
            }
        }
    }
}
