/*
 * Saves any object graph to a file with BinaryFormatter and reads it back, casting to the type the
 * caller gives.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Assets.Source.Utilities
{
    /// <summary>
    /// Writes and reads save files with BinaryFormatter. A missing or unreadable file throws.
    /// </summary>
    public static class DataSerializer
    {
        public static void WriteToBinaryFile<T>(string filePath, T objectToWrite, bool append = false)
        {
            // Create truncates an existing file. With append, the new graph is written after the
            // old bytes, and reading returns only the first graph.
            using (Stream stream = File.Open(filePath, append ? FileMode.Append : FileMode.Create))
            {
                new BinaryFormatter().Serialize(stream, objectToWrite);
            }
        }

        public static T ReadFromBinaryFile<T>(string filePath)
        {
            using (Stream stream = File.Open(filePath, FileMode.Open))
            {
                // If the stored object is not a T, the cast throws.
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
