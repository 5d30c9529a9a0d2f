using System.Net;
namespace System
{
    //上传的返回: 状态码和内容
    public class HttpWebResponseEx
    {
        public HttpStatusCode StatusCode;
        public string Body = "";
    }
}
