/*
 * Base for the settings classes. Clone makes a deep copy by serializing to XML in memory and
 * reading it back.
 */
using TorvoTo.InterfaceDrivers.Common;
using System;
using System.IO;
using System.Xml.Serialization;

namespace SentApi
{
    [Serializable]
    [XmlRoot("Settings")]
    public class ConfigurationBase : ICloneable
    {
        public object Clone()
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            // GetType returns the runtime type, so a subclass's own properties are copied as well.
            XmlSerializer xs = new XmlSerializer(this.GetType());
            xs.Serialize(ms, this);
            ms.Position = 0;
            object obj = xs.Deserialize(ms);
            ms.Close();
            return obj;
        }
    }
}
