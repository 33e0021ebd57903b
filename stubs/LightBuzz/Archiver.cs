// Replacement for the LightBuzz Archiver package: zip extraction through System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace LightBuzz.Archiver
{
    public static class Archiver
    {
        // Unpacks every entry under destination, overwriting files; entries escaping it are refused by ZipFile.
        public static void Decompress(string source, string destination)
        {
            Directory.CreateDirectory(destination);
            ZipFile.ExtractToDirectory(source, destination, true);
        }
    }
}
