using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using App.Discovery;
using Xunit;

namespace Fendavel.RtrAgent.Tests
{
    /// <summary>
    /// SSDPDiscover through NativeTotr64Device and the built discovery helper, against a router
    /// that answers M-SEARCH on 127.0.0.1:1900 and serves its description over HTTP.
    /// </summary>
    public class DiscoveryTests
    {
        const string Description =
            "<root><device><serviceList>" +
            "<service><serviceType>urn:dslforum-org:service:DeviceInfo:1</serviceType></service>" +
            "<service><serviceType>urn:dslforum-org:service:WANPPPConnection:1</serviceType></service>" +
            "</serviceList></device></root>";

        // Answers every M-SEARCH for the TR-064 device type with the given location.
        static Thread Responder(UdpClient udp, string location)
        {
            var thread = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        string search = Encoding.ASCII.GetString(udp.Receive(ref from));
                        if (!search.StartsWith("M-SEARCH") || !search.Contains("ST: urn:dslforum-org:device:InternetGatewayDevice:1"))
                            continue;
                        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nLOCATION: " + location +
                            "\r\nSERVER: fake UPnP/1.0\r\nST: urn:dslforum-org:device:InternetGatewayDevice:1\r\nUSN: uuid:1\r\n\r\n");
                        udp.Send(answer, answer.Length, from);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true };
            thread.Start();
            return thread;
        }

        static void AssertFound(Func<SSDPDiscover, bool> find)
        {
            using (var router = new FakeWebRouter())
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1900)))
            {
                string location = router.Address + "/tr64desc.xml";
                router.Pages["/tr64desc.xml"] = Description;
                Responder(udp, location);
                var discover = new SSDPDiscover();

                Assert.True(find(discover));
                var found = Assert.Single(discover.GetSSDPDataCntList().ToArray());
                var info = (RouterInfo)found;
                Assert.Equal("urn:dslforum-org:service:DeviceInfo:1\nurn:dslforum-org:service:WANPPPConnection:1", info.ServiceList);
                Assert.Equal(router.Address.Substring("http://".Length), info.IPwPort);
                Assert.Equal(location, info.Location);
                discover.Dispose();
            }
        }

        [Fact]
        public void FindSSDPFindsTheRouter()
        {
            AssertFound(discover => discover.FindSSDP("127.0.0.1", 500, false));
        }

        [Fact]
        public void FindSSDPExSearchesFromTheAdapter()
        {
            AssertFound(discover => discover.FindSSDPEx("127.0.0.1", "127.0.0.1", 500, false));
        }

        [Fact]
        public void NothingAnsweringFindsNothing()
        {
            var discover = new SSDPDiscover();
            Assert.False(discover.FindSSDP("127.0.0.1", 200, false));
            Assert.Empty(discover.GetSSDPDataCntList());
            discover.Dispose();
            discover.Dispose();
        }
    }
}
