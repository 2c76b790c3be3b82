// Replacement for the SISS / SISSWAY SOAP servers: starts SissServer on the listening prefix given
// as the first argument, until Ctrl+C.
using System;
using System.Threading;
using log4net.Config;

namespace SignHelper.SissStub
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            BasicConfigurator.Configure();
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8085/";
            using (var server = new SissServer(prefix))
            {
                server.Start();
                Console.WriteLine("SISS replacement server listening on {0} (Ctrl+C stops it)", prefix);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
