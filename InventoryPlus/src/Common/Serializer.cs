using System;
using System.IO;
using System.Xml.Serialization;

namespace Common.Utilities
{
    public enum SerializationFormat
    {
        Xml
    }

    /// <summary>
    /// Saves an object to a file in a folder and reads it back. A name without the format's
    /// extension gets it.
    /// </summary>
    public static class Serializer
    {
        public static void SerializeToFile(object value, string fileName, string folder, SerializationFormat format = SerializationFormat.Xml)
        {
            Directory.CreateDirectory(folder);
            using (var stream = File.Create(FilePath(fileName, folder, format)))
            {
                new XmlSerializer(value.GetType()).Serialize(stream, value);
            }
        }

        /// <summary>Null (default) when the file is missing or cannot be read as T.</summary>
        public static T DeserializeFromFile<T>(string fileName, string folder, SerializationFormat format = SerializationFormat.Xml)
        {
            try
            {
                using (var stream = File.OpenRead(FilePath(fileName, folder, format)))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        private static string FilePath(string fileName, string folder, SerializationFormat format)
        {
            string extension = "." + format.ToString().ToLowerInvariant();
            if (!fileName.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
                fileName += extension;
            return Path.Combine(folder, fileName);
        }
    }
}
