/*
 * Abstracts reading a file's text and checking whether a file exists.
 */
namespace Aura.CLI
{
  public interface IFileService
  {
    string ReadAllText(string path);
    bool FileExists(string path);
  }
}
