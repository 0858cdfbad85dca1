/*
 * Writes settings objects to disk as JSON and reads them back, both directions using
 * CustomContractResolver so written files load under the same member rules. It also unpacks a zip
 * archive into a fixed import folder under the common application data directory. Export rethrows
 * failures with their text, import rethrows a generic message, and extraction prints the error and
 * returns null.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Cyrinia.SettingsDB;
using Cyrinia.SettingsDB.Helpers;
using Newtonsoft.Json;

namespace SettingsJson
{
    public class SettingsSerializer
    {

        public static void ExportToFile<T>(T settings, string path)
        {
            try
            {
                using StreamWriter streamWriter = File.CreateText(path);

                string json = JsonConvert.SerializeObject(settings,
                    new JsonSerializerSettings { ContractResolver = new CustomContractResolver() });
                streamWriter.WriteLine(json);
            }
            catch (Exception e)
            {
                // The caught exception is not attached as InnerException; only its message and
                // stack trace survive, as text.
                var sb = new StringBuilder();
                sb.AppendLine("--- File writing exception ---");
                sb.AppendLine($"msg: {e.Message}");
                sb.AppendLine(e.StackTrace);
                throw new Exception(sb.ToString());
            }
        }

        // Extracts the archive into the common model import folder, replacing its contents
        public static string ExtractFFAura(string path)
        {
            try
            {
                // A missing archive returns null, just like a failure below.
                if (!File.Exists(path))
                {
                    return null;
                }
                using ZipArchive archive = ZipFile.OpenRead(path);
                string dirPath = Path.Combine(new[]
                {
                    Path.Combine(
                        Environment.GetFolderPath(
                            Environment.SpecialFolder.CommonApplicationData), Global.BelmetoFolder,
                        Global.AuraFolder, Global.ImportModelsDirectory)
                });
                // Clearing the folder first removes files from an earlier import;
                // ExtractToDirectory would throw on any existing target file.
                if (Directory.Exists(dirPath))
                {
                    Directory.Delete(dirPath, true);
                }
                Directory.CreateDirectory(dirPath);

                archive.ExtractToDirectory(dirPath);
                return dirPath;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }

        public static T ImportFromFile<T>(string path)
        {
            // A missing file yields default(T), which is null for reference types.
            if (!File.Exists(path))
            {
                return default;
            }
            // Read errors here propagate unwrapped; only deserialization failures reach the catch
            // below.
            var json = File.ReadAllText(path);
            try
            {
                var res = JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings { ContractResolver = new CustomContractResolver() });
                return res;
            }
            catch (Exception)
            {
                throw new Exception("File reading exception");

            }
        }
    }
}
