/*
 * Declares one generic method that deserializes from a string argument into the caller's type T.
 */
namespace Aura.CLI
{
  public interface IJsonService
  {
    T DeserializeObject<T>(string filepath);
  }
}
