/*
 * Deep-copies any settings class by writing it to XML in memory and reading it back.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace MS.SENT.Gateway
{
    [Serializable]
    [XmlRoot("Settings")]
    public class ConfigurationBase : ICloneable
    {
        public object Clone()
        {
            using (var stream = new MemoryStream())
            {
                // GetType() serializes the runtime subclass, so its properties are copied and the
                // clone has that subclass's type.
                var serializer = new XmlSerializer(GetType());
                serializer.Serialize(stream, this);
                // Rewinds the stream, or Deserialize would start reading at its end.
                stream.Position = 0;
                object obj = serializer.Deserialize(stream);
                stream.Close();
                return obj;
            }
        }
    }
}
