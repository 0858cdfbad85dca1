/*
 * Implements IFileService by passing existence checks and whole-file text reads straight to
 * System.IO.File.
 */
using System.IO;
using Cyrinia.Aura.Engine.Util.Services;

namespace Aura.CLI
{
    public class FileService : IFileService
    {
        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }
    }
}
