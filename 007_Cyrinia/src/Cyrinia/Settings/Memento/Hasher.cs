/*
 * Turns a string into text by hashing its UTF-8 bytes with MD5, then formatting each digest byte
 * and joining them in order.
 */
namespace Cyrinia.Settings.Memento;

using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Text;

[ExcludeFromCodeCoverage]
public static class Hasher {
   public static string GetHashFromString(string source) {
      // The using declaration disposes the MD5 instance once the hash string is returned.
      using var md5 = MD5.Create();
      return ComputeHash(md5, source);
   }

   private static string ComputeHash(HashAlgorithm src, string str) {
      var data = src.ComputeHash(Encoding.UTF8.GetBytes(str));
      var builder = new StringBuilder();
      foreach (var value in data) {
         builder.Append(value.ToString(at.ayk(11429)));
      }

      return builder.ToString();
   }
}
