using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

/// <summary>
/// LZMA-alone data: 5 property bytes, the 8-byte little-endian unpacked length, then the stream.
/// </summary>
public class CompressHelper
{
    public static void DecompressBytesLZMA(byte[] bytes, string path)
    {
        DecompressDownloadBytesLZMA(bytes, path, bytes.Length);
    }

    /// <summary>
    /// Only the first size bytes of the buffer are the data (a download buffer is larger).
    /// </summary>
    public static void DecompressDownloadBytesLZMA(byte[] bytes, string path, int size)
    {
        byte[] properties = new byte[5];
        Array.Copy(bytes, properties, 5);
        long outSize = BitConverter.ToInt64(bytes, 5);
        using (MemoryStream input = new MemoryStream(bytes, 13, size - 13))
        {
            using (LzmaStream lzma = new LzmaStream(properties, input, size - 13, outSize))
            {
                using (FileStream output = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    lzma.CopyTo(output);
                }
            }
        }
    }
}
