/*
 * Thin wrapper over System.IO calls; WriteTextFile creates or overwrites the file and disposes the
 * writer after writing.
 */
namespace EyeshotUtils.Services;

public class FileService : IFileService
{
    public bool FileExists(string path)
    {
        return File.Exists(path);
    }

    public void WriteTextFile(string path, string content)
    {
        using StreamWriter writer = File.CreateText(path);
        writer.Write(content);
    }

    public string ReadTextFile(string path)
    {
        return File.ReadAllText(path);
    }
}
