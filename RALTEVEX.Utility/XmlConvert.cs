/*
 * Saves an object to an XML file with XmlSerializer, and loads it back. Saving writes a ".tmp"
 * file beside the target, then replaces or moves it into place. On any failure the temp file is
 * deleted and the exception is rethrown. Loading returns default(T) for a missing file or for any
 * read or deserialize error.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace RALTEVEX.Utility
{
    public static class XmlConvert
    {
        public static void SerializeToXml<T>(string filePath, T obj)
        {
            string tempPath = filePath + ".tmp";
            try
            {
                // Serialize into a temporary file first so a failed serialize leaves the
                // existing file untouched.
                using (StreamWriter sw = new StreamWriter(tempPath))
                {
                    XmlSerializer xsl = new XmlSerializer(typeof(T));
                    // Exceptions are passed on to the caller after cleanup.
                    xsl.Serialize(sw, obj);
                }
                if (File.Exists(filePath))
                {
                    // With a null backup path, File.Replace keeps no copy of the old file.
                    File.Replace(tempPath, filePath, null);
                }
                else
                {
                    File.Move(tempPath, filePath);
                }
            }
            catch (Exception)
            {
                try
                {
                    // Errors during cleanup are discarded, so the rethrow below passes on the
                    // original exception.
                    File.Delete(tempPath);
                }
                catch (Exception)
                {
                }
                throw;
            }
        }

        public static T DeserializeFromXml<T>(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    // This is caught below, so a missing file only produces the default(T) result.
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
                return default(T);
            }
        }
    }
}
