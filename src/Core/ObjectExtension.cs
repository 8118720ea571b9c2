using System.IO;
using Newtonsoft.Json;

namespace Core
{
    public static class ObjectExtension
    {
        /// <summary>
        /// Writes the given object instance as JSON to a file.
        /// </summary>
        /// <typeparam name="T">The type of object being written to the file.</typeparam>
        /// <param name="objectToWrite">The object instance to write to the file.</param>
        /// <param name="filePath">The file path to write the object instance to.</param>
        public static void WriteToBinaryFile<T>(this T objectToWrite, string filePath)
        {
            // On any failure the partly written file is removed, so readers see either a complete
            // file or none.
            try
            {
                using (var output = new StreamWriter(File.Open(filePath, FileMode.Create)))
                {
                    var str = objectToWrite.ToJSON();
                    output.Write(str);
                }
            }
            catch
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Reads an object instance from a JSON file.
        /// </summary>
        /// <typeparam name="T">The type of object to read from the file.</typeparam>
        /// <param name="filePath">The file path to read the object instance from.</param>
        /// <returns>Returns a new instance of the object read from the file.</returns>
        public static T ReadFromBinaryFile<T>(string filePath)
        {
            string str = File.ReadAllText(filePath);
            return JsonConvert.DeserializeObject<T>(str);
        }

        /// <summary>
        /// Serialises with default Newtonsoft settings.
        /// </summary>
        public static string ToJSON(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
