using System;
using System.IO;
using System.Xml.Serialization;

namespace RALTEVEX.Utility
{
    public static class XmlConvert
    {
        public static void SerializeToXml<T>(string filePath, T obj)
        {
            try
            {
                // StreamWriter creates or truncates the file before serializing, so a failed
                // serialize can leave it empty or partial.
                using (StreamWriter sw = new StreamWriter(filePath))
                {
                    XmlSerializer xsl = new XmlSerializer(typeof(T));
                    // All exceptions are swallowed; the caller gets no sign that saving failed.
                    xsl.Serialize(sw, obj);
                }
            }
            catch (Exception)
            {
            }
        }

        public static T DeserializeFromXml<T>(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    // Thrown only to reach the catch below, so a missing file yields default(T)
                    // like any other failure.
                    throw new ArgumentNullException(filePath + " not Exists");
                }
                using (StreamReader sw = new StreamReader(filePath))
                {
                    XmlSerializer xsl = new XmlSerializer(typeof(T));
                    return (T)xsl.Deserialize(sw);
                }

            }
            catch (Exception)
            {
                // For reference types this is null, so callers must check the result.
                return default(T);
            }
        }
    }
}
