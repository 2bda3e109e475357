/*
 * Provides two helpers. The first reads the driver-description attributes off a class by attribute
 * type. The second saves or loads an object as an XML file with XmlSerializer. All the attribute
 * getters share one generic reader, and an object written by SerializeObject is read back by
 * calling DeSerializeObjectFromFile with that same type.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using CrossCOM.Device;

namespace CrossCOM.Utilities
{
    /// <summary>
    /// Reads the CrossCOM.Device attributes that describe a driver class.
    /// </summary>
    public static class AttributeAccess
    {
        public static string GetDescription(Type type) => Read<DescriptionAttribute>(type);
        public static string GetDriverInfo(Type type) => Read<DriverInfoAttribute>(type);
        public static string GetDriverVersion(Type type) => Read<DriverVersionAttribute>(type);
        public static string GetDriverName(Type type) => Read<DriverNameAttribute>(type);
        public static string GetFriendlyName(Type type) => Read<FriendlyNameAttribute>(type);
        /// <summary>
        /// Parses the attribute text again on every call, and throws FormatException if that text
        /// is not a GUID.
        /// </summary>
        public static Guid GetDriverGuid(Type type) => new Guid(Read<DriverGuidAttribute>(type));

        static string Read<T>(Type type) where T : DriverTextAttribute
        {
            // GetCustomAttribute returns null when the type lacks T, so reading Value then throws
            // NullReferenceException.
            return type.GetCustomAttribute<T>().Value;
        }
    }

    /// <summary>
    /// Stores objects as XML files.
    /// </summary>
    public static class FileSerializer
    {
        public static T DeSerializeObjectFromFile<T>(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                // The cast assumes the file was written from T. XmlSerializer throws
                // InvalidOperationException when the XML does not match.
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        /// <summary>
        /// Writes the object to the file, creating its folder first.
        /// </summary>
        public static void SerializeObject(object data, string path)
        {
            // CreateDirectory does nothing if the folder already exists, and File.Create then
            // overwrites any earlier file at the path.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
            {
                // Built from the runtime type, not the declared one, so a derived object is
                // written with its own members.
                new XmlSerializer(data.GetType()).Serialize(stream, data);
            }
        }
    }
}
