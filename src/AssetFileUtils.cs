/*
 * Deletes and writes local files, creating a missing parent directory first. DeleteAsset returns
 * true only when an existing file was removed. WriteLocalAsset deletes any existing file first and
 * returns false if that delete fails or the write throws. WriteLocalAssetWithoutDel overwrites in
 * place and lets exceptions propagate. Both writers go through WriteFile, which truncates the file
 * and writes the data.
 */
using System;
using System.IO;

public class AssetFileUtils
{
    public static bool DeleteAsset(string strFilePath)
    {
        try
        {
            if (File.Exists(strFilePath))
            {
                File.Delete(strFilePath);
                return true;
            }
        }
        catch (Exception e)
        {
            LogSystem.LogError(e.ToString());
        }
        // Reached when the file was absent or deletion threw, so a missing file also counts as
        // failure.
        return false;
    }

    public static bool WriteLocalAssetWithoutDel(string strPath, byte[] bytes)
    {
        FileInfo pathInfo = new FileInfo(strPath);
        if (!pathInfo.Exists)
        {
            Directory.CreateDirectory(pathInfo.DirectoryName);
        }

        WriteFile(strPath, bytes);

        return true;
    }


    public static bool WriteLocalAsset(string strPath, byte[] bytes)
    {
        FileInfo pathInfo = new FileInfo(strPath);
        if (pathInfo.Exists)
        {
            if (!DeleteAsset(strPath))
                return false;
        }

        try
        {
            // The directory is created only when no file was there; if one existed, its directory
            // already exists.
            if (!pathInfo.Exists)
            {
                Directory.CreateDirectory(pathInfo.DirectoryName);
            }

            WriteFile(strPath, bytes);

            return true;
        }
        catch (Exception e)
        {
            LogSystem.LogError("WriteLocalAsset", e.ToString());
        }
        return false;
    }

    public static void WriteFile(string filePath, object data)
    {
        FileStream sFileStreamOp = File.OpenWrite(filePath);
        // OpenWrite does not shorten an existing longer file, so the stream is rewound and
        // truncated to avoid leaving old trailing bytes.
        sFileStreamOp.Position = 0;
        sFileStreamOp.SetLength(0);
        if (data is string)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data as string);
            sFileStreamOp.Write(bytes, 0, bytes.Length);
        }
        else
        {
            // Any data that is not a string is written as a byte array.
            sFileStreamOp.Write(data as byte[], 0, (data as byte[]).Length);
        }
        sFileStreamOp.Flush();
        sFileStreamOp.Close();
    }
}
