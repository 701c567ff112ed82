// Replacement for the UnityZip plugin: ZipUtil.Unzip through System.IO.Compression.
using System.IO.Compression;

public static class ZipUtil
{
    // Extracts every entry under location, replacing files already there.
    public static void Unzip(string zipFilePath, string location)
    {
        ZipFile.ExtractToDirectory(zipFilePath, location, true);
    }
}
