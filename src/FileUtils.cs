using System;
using System.IO;
using System.Text;

/// <summary>File and URL helpers of the download and cache code.</summary>
public static class FileUtils
{
    /// <summary>Concatenates the parts (null parts are skipped).</summary>
    public static string StringBuilder(params object[] parts)
    {
        return TemplateUtilTools.StringBuilder(parts);
    }

    /// <summary>A local file path as a URL that WWW can load ("file://" + path).</summary>
    public static string DirectorToUrl(string path)
    {
        if (string.IsNullOrEmpty(path) || path.Contains("://"))
            return path;
        path = path.Replace('\\', '/');
        return path.StartsWith("/") ? "file://" + path : "file:///" + path;
    }

    /// <summary>A changing value for the "?p=" query part, so that no cache answers the request.</summary>
    public static string GetHttpReqPlus()
    {
        return DateTime.UtcNow.Ticks.ToString();
    }

    public static void CreateDir(string dir)
    {
        if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            Directory.CreateDirectory(dir);
    }

    public static void DeleteFile(string path)
    {
        if (!string.IsNullOrEmpty(path) && File.Exists(path))
            File.Delete(path);
    }

    public static void WriteBytes(string path, byte[] data)
    {
        CreateDir(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, data ?? new byte[0]);
    }
}
