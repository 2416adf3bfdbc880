/*
 * File helpers that read and write bytes, lines and streams in three places: the app bundle (found
 * through NSBundle.MainBundle), the folder named by Application.RootPath, and a path used exactly
 * as given. Each read method tries these places in a fixed order and stops at the first file it
 * finds. Writes resolve names under RootPath. Most methods catch every exception and report
 * failure as false or an empty array or list, so a caller cannot tell a missing file from an I/O
 * error.
 */
using System;
using System.Collections.Generic;
using Foundation;
using System.IO;

namespace Shared.IO
{
    public static class FileUtils
    {
        // 应用程序路径
        public static readonly string RootPath = Application.RootPath;

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="path">文件路径</param>
        public static void DeleteFile(string path)
        {
            // The path is used as given, not combined with RootPath. File.Delete does nothing for
            // a missing file but throws for a null path or a missing directory, and nothing here
            // catches that exception.
            File.Delete(path);
        }

        /// <summary>
        /// 以只读方式打开指定路径的文件流
        /// </summary>
        public static Stream GetStreamFromResource(string path)
        {
            // Opens the path on the file system exactly as given, without searching the bundle or
            // RootPath. It throws if the file is missing, and the caller owns the returned stream
            // and must dispose it.
            return new FileStream(path, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// 将文件写入系统文件夹
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="bytes">字节集</param>
        /// <returns>true表示写入成功，false表示写入失败</returns>
        public static bool WriteFileByBytes(string fileName, byte[] bytes)
        {
            // The name is trimmed first, so " log.txt " writes RootPath/log.txt. A null or
            // whitespace-only name returns false without touching the disk.
            if (fileName == null || (fileName = fileName.Trim()) == "")
            {
                return false;
            }
            FileStream outputStream = null;
            try
            {
                // FileMode.Create overwrites an existing file, but the target folder must already
                // exist; a missing folder throws, and the method returns false. Path.Combine
                // returns a rooted fileName unchanged, so an absolute name bypasses RootPath.
                outputStream = new FileStream(Path.Combine(RootPath, fileName), FileMode.Create, FileAccess.Write);
                outputStream.Write(bytes, 0, bytes.Length);
                outputStream.Flush();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Close sits in its own try block, so an exception while closing cannot replace
                // the value already returned by the try or catch block.
                try
                {
                    if (outputStream != null)
                    {
                        outputStream.Close();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// 将文件写入系统文件夹
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="inputStream">输入流</param>
        /// <returns>true表示写入成功，false表示写入失败</returns>
        public static bool WriteFileByInputStream(string fileName, Stream inputStream)
        {
            if (fileName == null || (fileName = fileName.Trim()) == "")
            {
                return false;
            }
            FileStream outputStream = null;
            try
            {
                // The target follows the same rules as WriteFileByBytes. inputStream is read from
                // its current position and is not closed here, so the caller still owns it.
                outputStream = new FileStream(Path.Combine(RootPath, fileName), FileMode.Create, FileAccess.Write);
                byte[] arr = new byte[4096];
                int i = 0;
                // Copies in chunks of up to 4096 bytes until Read returns 0. A 10000-byte stream
                // is copied as 4096, 4096 and 1808 bytes, with a flush after each chunk. A null
                // inputStream throws, and the method returns false.
                while ((i = inputStream.Read(arr, 0, arr.Length)) != 0)
                {
                    outputStream.Write(arr, 0, i);
                    outputStream.Flush();
                }
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                try
                {
                    if (outputStream != null)
                    {
                        outputStream.Close();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// 读取指定的图片文件
        ///
        /// 读取方式如下：
        /// 1、在应用程序包中查找 Phone/{fileName}
        /// 2、相对路径：RootPath/{fileName}
        /// 3、相对路径：Phone/{fileName}
        /// 
        /// fileName 必须是如下格式		 		
        ///   aictt1.png
        ///   themes/1/aiactt1.png
        ///   janus/photos/somefile.png
        /// 
        /// </summary>
        /// <param name="fileName">图片</param>
        /// <returns>图片字节集</returns>
        public static byte[] ReadImage1(string fileName)
        {
            // Tries three places in order: the bundle resource Phone/{fileName}, then
            // RootPath/{fileName} with the unprefixed name, then Phone/{fileName} relative to the
            // current directory. For "themes/1/a.png" that is bundle Phone/themes/1/a.png, then
            // RootPath/themes/1/a.png, then ./Phone/themes/1/a.png.
            string originalFileName = fileName;
            fileName = "Phone/" + fileName;
            FileStream inputStream = null;
            try
            {
                string path = NSBundle.MainBundle.PathForResource(fileName, null);
                if (path != null)
                {
                    inputStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                }
                else if (File.Exists(Path.Combine(Application.RootPath, originalFileName)))
                {
                    inputStream = new FileStream(Path.Combine(Application.RootPath, originalFileName), FileMode.Open, FileAccess.Read);
                }
                else if (File.Exists(fileName))
                {
                    inputStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                }
                else
                {
                    return new byte[0];
                }
                byte[] bytes = new byte[inputStream.Length];
                inputStream.Read(bytes, 0, bytes.Length);
                return bytes;
            }
            catch
            {
                // Returns an empty array, never null, both when no file is found and when opening
                // or reading fails.
                return new byte[0];
            }
            finally
            {
                try
                {
                    if (inputStream != null)
                    {
                        inputStream.Close();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// 查找文件，返回文件所在的物理路径
        ///
        /// fileName格式：
        ///	path/name.png，path是相对的WorkSpace根目录的地址	
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>文件路径</returns>
        public static string GetImageFilePath(string fileName)
        {
            // Unlike the read methods, this checks the name as given first, then under RootPath,
            // then in the skin folder under RootPath, and finally in the skin folder inside the
            // bundle. It returns the first path that exists, or an empty string if none does.
            if (fileName == null)
            {
                return "";
            }
            if (File.Exists(fileName))
            {
                return fileName;
            }
            if (File.Exists(Path.Combine(Application.RootPath, fileName)))
            {
                return Path.Combine(Application.RootPath, fileName);
            }
            string skinFileName = null;
            // With no skin set, the folder falls back to Phone, so "icons/a.png" becomes
            // Phone/icons/a.png. With Skin set to "dark", it becomes dark/icons/a.png.
            if (Application.Skin == null)
            {
                skinFileName = "Phone/" + fileName;
            }
            else
            {
                skinFileName = Application.Skin + "/" + fileName;
            }
            if (File.Exists(Path.Combine(Application.RootPath, skinFileName)))
            {
                return Path.Combine(Application.RootPath, skinFileName);
            }
            string path = NSBundle.MainBundle.PathForResource(skinFileName, null);
            if (path != null)
            {
                return path;
            }
            return "";
        }

        /// <summary>
        /// 读取文件并按行返回字符串集合
        /// </summary>
        public static List<string> ReadStringList(string fileName, System.Text.Encoding encoding)
        {
            List<string> strs = new List<string>();
            StreamReader inputStream = null;
            try
            {
                // Searches the bundle with the bare name, without ReadImage1's Phone/ prefix, then
                // RootPath/{fileName}, then the name as given.
                string path = NSBundle.MainBundle.PathForResource(fileName, null);
                if (path != null)
                {
                    inputStream = new StreamReader(path, encoding);
                }
                else if (File.Exists(Path.Combine(RootPath, fileName)))
                {
                    inputStream = new StreamReader(Path.Combine(RootPath, fileName), encoding);
                }
                else if (File.Exists(fileName))
                {
                    inputStream = new StreamReader(fileName, encoding);
                }
                else
                {
                    return strs;
                }
                string s;
                // ReadLine strips line endings, and an empty file yields an empty list. If reading
                // fails partway, the catch returns the lines already collected.
                while ((s = inputStream.ReadLine()) != null)
                {
                    strs.Add(s);
                }
                return strs;
            }
            catch
            {
                return strs;
            }
            finally
            {
                try
                {
                    if (inputStream != null)
                    {
                        inputStream.Close();
                    }
                }
                catch { }
            }
        }

        ///<summary>
        /// 读取文件
        /// </summary>
        public static byte[] ReadFile(string fileName)
        {
            FileStream inputStream = null;
            try
            {
                // Uses the same lookup order as ReadStringList: the bundle resource under the bare
                // name, then RootPath, then the path as given.
                string path = NSBundle.MainBundle.PathForResource(fileName, null);
                if (path != null)
                {
                    inputStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                }
                else if (File.Exists(Path.Combine(RootPath, fileName)))
                {
                    inputStream = new FileStream(Path.Combine(RootPath, fileName), FileMode.Open, FileAccess.Read);
                }
                else if (File.Exists(fileName))
                {
                    inputStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                }
                else
                {
                    return new byte[0];
                }
                byte[] bytes = new byte[inputStream.Length];
                inputStream.Read(bytes, 0, bytes.Length);
                return bytes;
            }
            catch
            {
                return new byte[0];
            }
            finally
            {
                try
                {
                    if (inputStream != null)
                    {
                        inputStream.Close();
                    }
                }
                catch { }
            }
        }
    }
}
