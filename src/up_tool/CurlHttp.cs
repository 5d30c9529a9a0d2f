using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
namespace up_tool
{
    //用 libcurl 下载
    public class CurlHttp
    {
        public string filepath = "";
        public Double downloadprgs = 0;
        public Double uploadprgs = 0;
        public string loaderror = "";

        private delegate UIntPtr DataCallback(IntPtr ptr, UIntPtr size, UIntPtr nmemb, IntPtr userdata);
        private delegate int XferinfoCallback(IntPtr clientp, long dltotal, long dlnow, long ultotal, long ulnow);

        [DllImport("libcurl")] private static extern IntPtr curl_easy_init();
        [DllImport("libcurl")] private static extern int curl_easy_setopt(IntPtr curl, int option, long value);
        [DllImport("libcurl")] private static extern int curl_easy_setopt(IntPtr curl, int option, string value);
        [DllImport("libcurl")] private static extern int curl_easy_setopt(IntPtr curl, int option, IntPtr value);
        [DllImport("libcurl")] private static extern int curl_easy_setopt(IntPtr curl, int option, Delegate value);
        [DllImport("libcurl")] private static extern int curl_easy_perform(IntPtr curl);
        [DllImport("libcurl")] private static extern void curl_easy_cleanup(IntPtr curl);
        [DllImport("libcurl")] private static extern IntPtr curl_slist_append(IntPtr list, string value);
        [DllImport("libcurl")] private static extern void curl_slist_free_all(IntPtr list);

        //curl.h 的选项号
        private const int CURLOPT_TIMEOUT = 13, CURLOPT_NOPROGRESS = 43, CURLOPT_FAILONERROR = 45, CURLOPT_POST = 47, CURLOPT_FOLLOWLOCATION = 52;
        private const int CURLOPT_URL = 10002, CURLOPT_ERRORBUFFER = 10010, CURLOPT_HTTPHEADER = 10023, CURLOPT_COPYPOSTFIELDS = 10165;
        private const int CURLOPT_WRITEFUNCTION = 20011, CURLOPT_HEADERFUNCTION = 20079, CURLOPT_XFERINFOFUNCTION = 20219;

        //下载 timeout 单位秒
        public bool download(string url, bool post, Dictionary<string, string> listRequestHeader, string postDataStr, CookieCollection Cookies, string DownloadPath, string filename, int timeout)
        {
            MemoryStream data = new MemoryStream();
            string disposition = "";
            DataCallback write = (ptr, size, nmemb, userdata) =>
            {
                byte[] chunk = new byte[(int)size * (int)nmemb];
                Marshal.Copy(ptr, chunk, 0, chunk.Length);
                data.Write(chunk, 0, chunk.Length);
                return (UIntPtr)chunk.Length;
            };
            DataCallback header = (ptr, size, nmemb, userdata) =>
            {
                string line = Marshal.PtrToStringAnsi(ptr, (int)size * (int)nmemb);
                if (line.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase))
                    disposition = line.Substring(20).Trim();
                return (UIntPtr)((int)size * (int)nmemb);
            };
            XferinfoCallback progress = (clientp, dltotal, dlnow, ultotal, ulnow) =>
            {
                if (dltotal > 0) downloadprgs = dlnow * 100.0 / dltotal;
                if (ultotal > 0) uploadprgs = ulnow * 100.0 / ultotal;
                return 0;
            };
            IntPtr curl = curl_easy_init();
            IntPtr list = IntPtr.Zero;
            IntPtr errorbuffer = Marshal.AllocHGlobal(256);
            try
            {
                curl_easy_setopt(curl, CURLOPT_URL, url);
                curl_easy_setopt(curl, CURLOPT_ERRORBUFFER, errorbuffer);
                curl_easy_setopt(curl, CURLOPT_TIMEOUT, timeout);
                curl_easy_setopt(curl, CURLOPT_FOLLOWLOCATION, 1L);
                curl_easy_setopt(curl, CURLOPT_FAILONERROR, 1L);
                if (post)
                {
                    curl_easy_setopt(curl, CURLOPT_POST, 1L);
                    curl_easy_setopt(curl, CURLOPT_COPYPOSTFIELDS, postDataStr ?? "");
                }
                foreach (var item in NetHttp.headers(listRequestHeader, Cookies))
                    list = curl_slist_append(list, item.Key + ": " + item.Value);
                curl_easy_setopt(curl, CURLOPT_HTTPHEADER, list);
                curl_easy_setopt(curl, CURLOPT_WRITEFUNCTION, write);
                curl_easy_setopt(curl, CURLOPT_HEADERFUNCTION, header);
                curl_easy_setopt(curl, CURLOPT_XFERINFOFUNCTION, progress);
                curl_easy_setopt(curl, CURLOPT_NOPROGRESS, 0L);
                int code = curl_easy_perform(curl);
                if (code != 0)
                {
                    loaderror = Marshal.PtrToStringAnsi(errorbuffer);
                    return false;
                }
                downloadprgs = 100;
                return NetHttp.save(url, disposition, DownloadPath, filename, data, ref filepath, ref loaderror);
            }
            finally
            {
                curl_easy_cleanup(curl);
                curl_slist_free_all(list);
                Marshal.FreeHGlobal(errorbuffer);
                GC.KeepAlive(write);
                GC.KeepAlive(header);
                GC.KeepAlive(progress);
            }
        }
    }
}
