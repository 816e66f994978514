using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Fendavel.RtrAgent.Tests
{
    /// <summary>
    /// COCtrlStatPageDial against a raw statistics page served on 127.0.0.1:80, the port the
    /// reader always uses (binding it needs root).
    /// </summary>
    public class StatPageDialTests
    {
        // Answers one request with the page as an HTTP/1.1 server does: the connection stays open
        // unless the request asks to close it, and then the server waits for the reader to close
        // its end. Returns the request's first line.
        static string Check(string page, out COCtrlStatPageDial dial, out int result)
        {
            var listener = new TcpListener(IPAddress.Loopback, 80);
            listener.Start();
            try
            {
                var served = Task.Run(() =>
                {
                    using (var client = listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        var request = new StringBuilder();
                        var buffer = new byte[1024];
                        while (!request.ToString().Contains("\r\n\r\n"))
                            request.Append(Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
                        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\n\r\n" + page);
                        stream.Write(answer, 0, answer.Length);
                        if (request.ToString().Contains("\r\nConnection: close\r\n"))
                            client.Client.Shutdown(SocketShutdown.Send);
                        client.ReceiveTimeout = 5000;
                        Assert.Equal(0, stream.Read(buffer, 0, buffer.Length));
                        return request.ToString().Split('\r')[0];
                    }
                });
                dial = new COCtrlStatPageDial(new WebUIHost(new ManualResetEvent(false)));
                result = dial.InitialCheck("http://127.0.0.1/");
                return served.Result;
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ConnectedPageGivesStateAndAddress()
        {
            COCtrlStatPageDial dial;
            int result;
            string request = Check("WANSTATSTATUS\t1\nWANSTATDSLSTATUS\t1\nWANSTATINTERFACESTATUS\t1\nWANSTATINTERFACEIPADDR\t84.1.2.3\tx\n", out dial, out result);

            Assert.Equal("GET /FENSTERSTATISTIK HTTP/1.1", request);
            Assert.Equal(0, result);
            Assert.True(dial.m_bIsTOnlineProvider);
            Assert.True(dial.m_bIsWANConnected);
            Assert.Equal(EINETSTATE.INETCONNECTED, dial.m_eInetStatus);
            Assert.Equal("84.1.2.3", dial.m_strWANIpAddr);
        }

        [Fact]
        public void PageWithoutMarkersGives304()
        {
            COCtrlStatPageDial dial;
            int result;
            Check("nothing here\n", out dial, out result);
            Assert.Equal(304, result);
        }

        [Fact]
        public void DslLineDownGivesNoDslAccess()
        {
            COCtrlStatPageDial dial;
            int result;
            Check("WANSTATSTATUS\t0\nWANSTATDSLSTATUS\t0\nWANSTATINTERFACEIPADDR\t84.1.2.3\tx\n", out dial, out result);

            Assert.Equal(0, result);
            Assert.False(dial.m_bIsWANConnected);
            Assert.Equal(EINETSTATE.NODSLACCESS, dial.m_eInetStatus);
            Assert.Equal("", dial.m_strWANIpAddr);
        }
    }
}
