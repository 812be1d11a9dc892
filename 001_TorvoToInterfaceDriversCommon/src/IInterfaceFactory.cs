using System.Collections.Generic;

namespace TorvoTo.InterfaceDrivers.Common
{
    /// <summary>
    /// Lists the interfaces a driver library offers and handles the library's lifecycle
    /// </summary>
    public interface IInterfaceFactory
    {
        IEnumerable<IInterface> GetInterfaces();

        void Refresh();

        void Deinitialize();
    }
}
