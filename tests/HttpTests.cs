using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using up_tool;
using Xunit;

public class HttpTests : IDisposable
{
    static readonly byte[] Data = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
    readonly HttpListener listener = new HttpListener();
    readonly string root, folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    public HttpTests()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        listener.Prefixes.Add(root);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        listener.Close();
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
    }

    // /file.bin and /named give Data, /missing is 404, any other path echoes the request with 201.
    void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); } catch { return; }
            var request = context.Request;
            string path = request.Url.AbsolutePath, body = new StreamReader(request.InputStream).ReadToEnd();
            byte[] reply = Data;
            if (path == "/missing")
                context.Response.StatusCode = 404;
            else if (path == "/named")
                context.Response.AddHeader("Content-Disposition", "attachment; filename=\"named.txt\"");
            else if (path != "/file.bin")
            {
                context.Response.StatusCode = 201;
                reply = Encoding.UTF8.GetBytes(request.HttpMethod + request.Url.Query + "|" + request.Headers["X-Test"] + "|" + request.Headers["Cookie"] + "|" + body);
            }
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }
    }

    Http.HttpLoads Download(bool curl, bool result, string path, bool post = false, Dictionary<string, string> headers = null, CookieCollection cookies = null, string filename = "")
    {
        string guid = "";
        Http.HttpLoads load = null;
        Assert.Equal(result, curl
            ? Http.download_cul(root + path, post, headers, "a=1&b=2", cookies, folder, ref guid, filename)
            : Http.download_net(root + path, post, headers, "a=1&b=2", cookies, folder, ref guid, filename));
        Assert.True(Http.gerPrgs(guid, ref load));
        return load;
    }

    [Theory, InlineData(false), InlineData(true)]
    public void Get_SavesTheBytesUnderTheUrlName(bool curl)
    {
        var load = Download(curl, true, "file.bin");
        Assert.Equal("", load.loaderror);
        Assert.Equal(100, load.downloadprgs);
        Assert.Equal(Path.Combine(folder, "file.bin"), load.filepath);
        Assert.Equal(Data, File.ReadAllBytes(load.filepath));
    }

    [Theory, InlineData(false), InlineData(true)]
    public void Post_SendsHeaderCookieAndBody(bool curl)
    {
        var cookies = new CookieCollection { new Cookie("k", "c") };
        var load = Download(curl, true, "echo", true, new Dictionary<string, string> { { "X-Test", "h" } }, cookies, "echo.txt");
        Assert.Equal(100, load.uploadprgs);
        Assert.Equal("POST|h|k=c|a=1&b=2", File.ReadAllText(load.filepath));
    }

    [Theory, InlineData(false), InlineData(true)]
    public void EmptyFilename_TakesTheContentDispositionName(bool curl)
    {
        Assert.Equal(Path.Combine(folder, "named.txt"), Download(curl, true, "named").filepath);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void NotFound_ReturnsFalseAndWritesNoFile(bool curl)
    {
        Assert.Contains("404", Download(curl, false, "missing").loaderror);
        Assert.False(Directory.Exists(folder));
    }

    [Fact]
    public void GerPrgs_UnknownGuid_ReturnsFalse()
    {
        Http.HttpLoads load = null;
        Assert.False(Http.gerPrgs(Guid.NewGuid().ToString(), ref load));
        var downloads = new Thread(() => { for (int i = 0; i < 20; i++) Download(false, false, "missing"); });
        downloads.Start();
        while (downloads.IsAlive)
            Assert.False(Http.gerPrgs("", ref load));
    }

    [Fact]
    public void Upload_SendsFieldsAndFile_OrFailsOnAMissingFile()
    {
        Directory.CreateDirectory(folder);
        string file = Path.Combine(folder, "up.txt"), error = "";
        File.WriteAllText(file, "file content");
        HttpWebResponseEx response = null;
        var files = new List<Dictionary<string, string>> { new Dictionary<string, string> { { "name", "doc" }, { "filepath", file } } };
        Assert.True(Http.upload(root + "up", true, null, ref response, ref error, new Dictionary<string, string> { { "f1", "v1" }, { "f2", "值" } }, files));
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        Assert.Contains("name=\"f1\"\r\n\r\nv1\r\n", response.Body);
        Assert.Contains("name=\"f2\"\r\n\r\n值\r\n", response.Body);
        Assert.Contains("name=\"doc\"; filename=\"up.txt\"\r\n\r\nfile content\r\n", response.Body);
        Assert.True(Http.upload(root + "up", false, null, ref response, ref error, new Dictionary<string, string> { { "f1", "a b" } }, files));
        Assert.Equal("GET?f1=a+b|||", response.Body);
        files[0]["filepath"] = Path.Combine(folder, "none.txt");
        Assert.False(Http.upload(root + "up", true, null, ref response, ref error, new Dictionary<string, string>(), files));
        Assert.Contains("none.txt", error);
    }
}
