/*
 * Contract for checking that a file exists and for reading and writing whole text files.
 */
namespace EyeshotUtils.Services;

public interface IFileService
{
    bool FileExists(string path);
    void WriteTextFile(string path, string content);
    string ReadTextFile(string path);
}
