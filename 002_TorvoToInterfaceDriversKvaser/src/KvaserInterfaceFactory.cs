namespace TorvoTo.InterfaceDrivers.Kvaser
{
    using System.Collections.Generic;
    using canlibCLSNET;
    using TorvoTo.InterfaceDrivers.Common;
    using NLog;

    /// <summary>
    /// Handles the lifecycle of interaction with the instance of the driver
    /// </summary>
    public class KvaserInterfaceFactory : IInterfaceFactory
    {
        /// <summary>
        /// One logger is shared by every factory instance.
        /// </summary>
        private static Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Gets the total number of Kvaser Channels Available
        /// </summary>
        public static int NumberOfChannels
        {
            get
            {
                // The status from the call is discarded, so on failure this returns whatever the
                // out value holds.
                Canlib.canGetNumberOfChannels( out var numChannels );
                return numChannels;
            }
        }

        /// <summary>
        /// Initializes the Kvaser Library instance
        /// </summary>
        public KvaserInterfaceFactory() => Canlib.canInitializeLibrary();

        /// <summary>
        /// Gets the current interfaces available for use
        /// </summary>
        /// <returns>IEnumerable of current interface objects</returns>
        public IEnumerable<IInterface> GetInterfaces()
        {
            List<IInterface> interfaces = new List<IInterface>();
            object channelName;

            // Negative statuses are library errors and are cast to InterfaceError so the exception
            // can look up their text.
            var result = Canlib.canGetNumberOfChannels( out var numChannels );
            if ( result < 0 )
            {
                throw new KvaserException( "Error getting number of Kvaser channels", ( InterfaceError )result, null );
            }

            for ( int i = 0; i < numChannels; i++ )
            {
                // Channel indexes run from 0 up to the count, and any failure for one channel
                // aborts the whole listing instead of skipping it.
                result = Canlib.canGetChannelData( i, Canlib.canCHANNELDATA_CHANNEL_NAME, out channelName );
                if ( result < 0 )
                {
                    throw new KvaserException( $"Error getting kvaser channel {i} card description", ( InterfaceError )result );
                }

                object kvaserUniqueId;
                result = Canlib.canGetChannelData( i, Canlib.canCHANNELDATA_CARD_SERIAL_NO, out kvaserUniqueId );
                if ( result < 0 )
                {
                    // The serial number is read before the null check on the name, so a failure
                    // here throws even for a channel that would have been skipped.
                    throw new KvaserException( $"Error getting kvaser channel {i} unique ID from ({channelName})", ( InterfaceError )result );
                }

                // Channels with no name are skipped, so the returned list can be shorter than the
                // channel count.
                if ( channelName != null )
                {
                    // The name must come back as a string and the serial number as a boxed long,
                    // or these casts throw InvalidCastException.
                    var driver = KvaserCanInterface.Create( ( string )channelName, i, ( long )kvaserUniqueId );
                    interfaces.Add( driver );
                    Log.Info( "Found Kvaser Interface: " + driver.ToString() );
                }
            }

            return interfaces;
        }

        /// <summary>
        /// De-initializes the Kvaser Library
        /// </summary>
        public void Deinitialize() => Canlib.canUnloadLibrary();

        /// <summary>
        /// Force the factory to refresh the Kvaser Library
        /// </summary>
        public void Refresh()
        {
            // The library is unloaded before being initialized again so that channel data is read
            // fresh afterwards.
            Deinitialize();
            Canlib.canInitializeLibrary();
        }
    }
}
