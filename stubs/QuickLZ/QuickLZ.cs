// Stand-in for the QuickLZ C# port: reads the QuickLZ header and unpacks stored (uncompressed) blocks; the local server sends no compressed data.
using System;

public static class QuickLZ
{
    // Header: byte 0 holds the flags (bit 0 = compressed, bit 1 = 9-byte header with 4-byte
    // sizes; otherwise 3-byte header with 1-byte sizes).
    static int HeaderLength(byte[] source)
    {
        return (source[0] & 2) == 2 ? 9 : 3;
    }

    public static int sizeDecompressed(byte[] source)
    {
        return HeaderLength(source) == 9 ? BitConverter.ToInt32(source, 5) : source[2];
    }

    public static byte[] decompress(byte[] source)
    {
        int size = sizeDecompressed(source);
        if ((source[0] & 1) == 1)
            throw new NotSupportedException("QuickLZ compressed blocks are not supported by this stand-in");
        var result = new byte[size];
        Array.Copy(source, HeaderLength(source), result, 0, size);
        return result;
    }
}
