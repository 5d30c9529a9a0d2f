/*
 * Runs file downloads through NetHttp or CurlHttp and records each one under a fresh GUID in a
 * static concurrent dictionary. gerPrgs uses the GUID to poll progress. Polling copies the
 * worker's file path, progress values and error into the shared HttpLoads record. Uploads skip the
 * registry and go straight to NetHttp.forms, so they cannot be polled.
 */
using System.Web;
using System.Linq;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Web.Security;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography.X509Certificates;
namespace up_tool
{
    public class Http
    {
        /// <summary>
        /// One record per transfer. The worker field that is set shows which backend is in use, and
        /// the other four fields are a snapshot refreshed by each gerPrgs call.
        /// </summary>
        public class HttpLoads
        {
            public NetHttp NetHttp = null;
            public CurlHttp CurlHttp = null;
            public HttpWebRequestEx HttpWebRequestEx = null;
            public string filepath = "";
            public Double downloadprgs = 0;
            public Double uploadprgs = 0;
            public string loaderror = "";
        }
        private static ConcurrentDictionary<string, HttpLoads> HttpLoad_list = new ConcurrentDictionary<string, HttpLoads>();
        //获得下载进度
        public static bool gerPrgs(string guid, ref HttpLoads HttpLoad)
        {
            // This scans every entry instead of using a keyed lookup. Keys are unique, so it finds
            // at most one. An unknown guid returns false and leaves HttpLoad untouched.
            var keyValuePair = HttpLoad_list.Where(t => t.Key == guid).ToList();
            if (keyValuePair.Count > 0)
            {
                HttpLoad = keyValuePair[0].Value;
                if (HttpLoad.NetHttp != null)
                {
                    HttpLoad.filepath = HttpLoad.NetHttp.filepath;
                    HttpLoad.downloadprgs = HttpLoad.NetHttp.downloadprgs;
                    HttpLoad.uploadprgs = HttpLoad.NetHttp.uploadprgs;
                    HttpLoad.loaderror = HttpLoad.NetHttp.loaderror;
                }
                // If both workers were set, the Curl values would overwrite the NetHttp ones. The
                // download methods here only ever set one.
                if (HttpLoad.CurlHttp != null)
                {
                    HttpLoad.filepath = HttpLoad.CurlHttp.filepath;
                    HttpLoad.downloadprgs = HttpLoad.CurlHttp.downloadprgs;
                    HttpLoad.uploadprgs = HttpLoad.CurlHttp.uploadprgs;
                    HttpLoad.loaderror = HttpLoad.CurlHttp.loaderror;
                }
            }
            else
                return false;
            return true;
        }
        //下载
        //bool post  是POST请求吗
        //Dictionary<string, string> listRequestHeader  请求头 可为空
        //CookieCollection Cookies  cookies集合可为空
        //postDataStr  如果是POST 请求 要 设置POST内容
        //DownloadPath  下载到哪个文件夹
        //filename  文件名称(可为空)

        public static bool download_net(string url, bool post, Dictionary<string, string> listRequestHeader, string postDataStr, CookieCollection Cookies, string DownloadPath, ref string guid, string filename = "")
        {
            // A new GUID on each call becomes the key the caller later passes to gerPrgs.
            guid = Guid.NewGuid().ToString();
            HttpLoads HttpLoad = new HttpLoads();
            NetHttp NetHttp = new NetHttp();
            HttpLoad.NetHttp = NetHttp;
            // The record is registered before the download starts, so it exists in the dictionary
            // while the transfer runs.
            HttpLoad_list.TryAdd(guid, HttpLoad);
            return NetHttp.download(url, post, listRequestHeader, postDataStr, Cookies, DownloadPath, filename, 86400);
        }

        public static bool download_cul(string url, bool post, Dictionary<string, string> listRequestHeader, string postDataStr, CookieCollection Cookies, string DownloadPath, ref string guid, string filename = "")
        {
            guid = Guid.NewGuid().ToString();
            HttpLoads HttpLoad = new HttpLoads();
            CurlHttp Curl = new CurlHttp();
            HttpLoad.CurlHttp = Curl;
            HttpLoad_list.TryAdd(guid, HttpLoad);
            return Curl.download(url, post, listRequestHeader, postDataStr, Cookies, DownloadPath, filename, 86400);
        }
        //上传文件
        public static bool upload(string url, bool post, Dictionary<string, string> listRequestHeader, ref HttpWebResponseEx responseEX, ref string error, Dictionary<string, string> forms, List<Dictionary<string, string>> files, string Encod = "UTF-8", int nTimeout = 300)
        {
            // No registry entry is made. The response and any error come back only through
            // responseEX and error.
            return NetHttp.forms(url, post, listRequestHeader, ref responseEX, ref error, forms, files, Encod, nTimeout);
        }
    }
}
