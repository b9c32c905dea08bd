/*
 * Copies a file after creating the destination folder, which is found by removing the file name
 * text from destPath, so "Out/a.txt" gives "Out/".
 */
using System;
using System.IO;

namespace System.IO
{
    /// <summary>
    /// 文件操作工具
    /// </summary>
    public class FileEx
    {
        /// <summary>
        /// 拷贝文件操作
        /// </summary>
        public static void Copy(string sourcePath, string destPath, bool overwrite)
        {
            var directoryPath = destPath.Replace(Path.GetFileName(destPath), string.Empty);
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            File.Copy(sourcePath, destPath, overwrite);

        }

    }
}
