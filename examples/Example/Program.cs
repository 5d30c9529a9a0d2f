using System;
using System.Collections.Generic;
using up_tool;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 2 && args.Length != 4)
        {
            Console.WriteLine("usage: Example.exe URL DIR [UPLOADURL FILE]");
            return 1;
        }
        foreach (bool curl in new[] { false, true })
        {
            string guid = "";
            bool result = curl
                ? Http.download_cul(args[0], false, null, null, null, args[1], ref guid)
                : Http.download_net(args[0], false, null, null, null, args[1], ref guid);
            Http.HttpLoads load = null;
            Http.gerPrgs(guid, ref load);
            Console.WriteLine((curl ? "download_cul " : "download_net ") + result + " " + guid + " filepath=" + load.filepath + " downloadprgs=" + load.downloadprgs + " uploadprgs=" + load.uploadprgs + " loaderror=" + load.loaderror);
        }
        if (args.Length == 4)
        {
            HttpWebResponseEx response = null;
            string error = "";
            var files = new List<Dictionary<string, string>> { new Dictionary<string, string> { { "name", "file" }, { "filepath", args[3] } } };
            bool result = Http.upload(args[2], true, null, ref response, ref error, new Dictionary<string, string> { { "note", "example" } }, files);
            Console.WriteLine("upload: " + result + " " + (result ? (int)response.StatusCode + " " + response.Body : error));
        }
        return 0;
    }
}
