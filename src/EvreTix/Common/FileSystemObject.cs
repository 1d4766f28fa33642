/*
 * Wraps System.IO file calls so callers can separate path parts with either backslash or forward
 * slash. Each method first passes the path through Local. Reading a missing file returns an empty
 * string, and Create also builds any missing parent folders.
 */
using System;
using System.IO;
using System.Text;

namespace EvreTix.Common
{
    public enum FsoMethod
    {
        File
    }

    public static class FileSystemObject
    {
        private static string Local(string path)
        {
            // Both separators become the platform one, e.g. "a\b/c" turns into "a/b/c" on Unix.
            return path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>读取文件内容,路径可用\或/分隔,文件不存在时为空串</summary>
        public static string ReadFile(string path)
        {
            path = Local(path);
            return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : "";
        }

        public static bool IsExist(string path, FsoMethod method)
        {
            path = Local(path);
            return File.Exists(path);
        }

        public static void Create(string path, FsoMethod method)
        {
            path = Local(path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // File.Create empties an existing file to zero length, and Close releases the handle
            // at once so a later WriteAppend can open it.
            File.Create(path).Close();
        }

        public static void WriteAppend(string path, string content)
        {
            File.AppendAllText(Local(path), content, Encoding.UTF8);
        }
    }
}
