/*
 * Copies a stream's whole content into a named file inside a folder and creates the folder first
 * if it is missing. Success is the bool result, and most failures also set a short message through
 * the error reference.
 */
using System.Web;
using Newtonsoft.Json;
using System.IO;
using System.Security.Cryptography;
using System.Web.Security;
using System;
using System.Security.Cryptography.X509Certificates;
namespace System
{
    public class HttpWebRequestEx
    {
        /// <summary>
        /// 将文件保存至文件夹
        /// </summary>
        /// <param name="folderPath">文件夹地址</param>
        /// <param name="fileName">文件名</param>
        /// <param name="stream">文件流</param>
        /// <returns></returns>
        internal static bool savefile(string folderPath, string fileName, Stream stream, ref string error)
        {
            // The whole stream is read into memory before any folder check, so the stream must
            // report its Length and all content is held in one buffer.
            byte[] buffer = new byte[stream.Length]; //缓冲区大小
            stream.Read(buffer, 0, buffer.Length);
            // Rewinding lets the caller read the same stream again after saving.
            stream.Seek(0, SeekOrigin.Begin);

            try
            {
                // A null or empty folder path returns false without setting error.
                if (string.IsNullOrEmpty(folderPath))
                {
                    return false;
                }
                if (!Directory.Exists(folderPath))
                {
                    try
                    {
                        if (Directory.CreateDirectory(folderPath) == null) return false;
                    }
                    catch (Exception ex)
                    {
                        error = "创建文件夹失败";
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                error = "生成文件信息对象失败";
                return false;
            }
            try
            {
                // The folder and file name are joined with "//", and FileMode.Create overwrites
                // any existing file of that name.
                using (var localFileStream = new FileStream(folderPath + "//" + fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                {
                    localFileStream.Write(buffer, 0, buffer.Length);
                    localFileStream.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                error = "写入文件出错";
                return false;
            }




        }



    }

}
