using HWClientInstall.api.rest;
using HWCommonTool.PathTool;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using VendorServer;
using Xunit;

// The tests share the stand-in server, the singletons and the install folders: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HWTests
{
    /// <summary>
    /// The stand-in of the vendor's servers, started once on a free port, with the sample data of
    /// stubs/VendorServer/data; the libraries' settings file and the installer's server name point
    /// at it before any rest class reads them, so every test class calls Start in its constructor.
    /// </summary>
    static class StandIn
    {
        public static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        public static readonly StandInServer Server;

        public static readonly string Address;

        static StandIn()
        {
            TcpListener freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            int port = ((IPEndPoint)freePort.LocalEndpoint).Port;
            freePort.Stop();
            Address = "127.0.0.1:" + port;
            Server = new StandInServer(port, DataDir);
            Server.Start();
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(typeof(HWPathUtility).Assembly.Location), "HWServerAddress.txt"),
                "ServerDomainAddress=" + Address + "\nCommonServerDomainAddress=" + Address + "\n");
            SoftPublishVersionRestProxy._serverDomainName = Address;
        }

        public static void Start()
        {
        }

        /// <summary>
        /// The last request the stand-in received whose URL starts so.
        /// </summary>
        public static RecordedRequest LastRequest(string urlStart)
        {
            lock (Server.Requests)
            {
                return Server.Requests.LastOrDefault(r => r.RawUrl.StartsWith(urlStart));
            }
        }
    }
}
