// Stand-in for the older host's web server: the start of the older stack.
// mono stubs/NopLegacy.Web/bin/NopLegacy.Web.exe --urls http://127.0.0.1:5083
using System;
using System.IO;
using System.Threading;

namespace NopLegacy.Web.Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string url = "http://127.0.0.1:5083";
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--urls")
                {
                    url = args[i + 1];
                }
            }
            // the web application is the folder above bin/
            string root = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Program).Assembly.Location));
            using (var server = new LegacyServer(url, root))
            {
                server.Start();
                Console.WriteLine("Now listening on: " + url);
                new ManualResetEvent(false).WaitOne();
            }
            return 0;
        }
    }
}
