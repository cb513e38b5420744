/*
 * Thin wrappers over System.IO that join a folder and a file name with Path.Combine. They check
 * whether a file exists, read or write a whole file as text, and create folders.
 */
using System.IO;
using UnityEngine;

namespace VirusGame
{
    /// <summary>
    /// 本地文件读写
    /// </summary>
    public static class FileTools
    {
        /// <summary>
        /// 文件是否存在
        /// </summary>
        public static bool FileExists(string path, string name)
        {
            return File.Exists(Path.Combine(path, name));
        }

        /// <summary>
        /// 读取文件内容，不存在时返回空字符串
        /// </summary>
        public static string LoadFile(string path, string name, bool isLog)
        {
            string file = Path.Combine(path, name);
            if (!File.Exists(file))
            {
                // A missing file and an empty one both give an empty string, so callers cannot
                // tell them apart.
                return "";
            }
            string content = File.ReadAllText(file);
            if (isLog)
            {
                Debug.Log("LoadFile " + file + ":" + content);
            }
            return content;
        }

        /// <summary>
        /// 写入文件(覆盖)，文件夹不存在时创建
        /// </summary>
        public static void CreateFile(string path, string name, string info)
        {
            // CreateDirectory does nothing when the folder exists and also creates any missing
            // parent folders.
            Directory.CreateDirectory(path);
            File.WriteAllText(Path.Combine(path, name), info);
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        public static void CreateFolder(string path, string name)
        {
            Directory.CreateDirectory(Path.Combine(path, name));
        }
    }
}
