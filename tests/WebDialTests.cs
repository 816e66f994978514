using System.Threading;
using Xunit;

namespace Fendavel.RtrAgent.Tests
{
    /// <summary>
    /// CW501Dial and CW900Dial against a fake router's test page and status page.
    /// </summary>
    public class WebDialTests
    {
        const string TestPage = "/cgi/test.cgi?show=co&get=5";
        const string StatusPage = "/cgi/getcl.exe?InetStat&WANIP";

        static string Lines(params string[] lines)
        {
            return string.Join("\n", lines);
        }

        // The rates' scan runs to the page's end.
        static readonly string Rates = Lines(
            "function InetStat():",
            "<p>one</p>",
            "<p>two</p>",
            "<p>three</p>",
            "<p>four</p>",
            "DownstreamBitRate/BitsPerSecond = ",
            "document.write(getStr(a=\"xy1024>",
            "UpstreamBitRate/BitsPerSecond = ",
            "document.write(getStr(a=\"xy256>");

        static readonly string Status = Lines(
            "<html>",
            "<td bgcolor=\"#FFFFFF\" width=\"145\" ><script>w(a=\"xxJonas1Out1Online=184.1.2.3\");</script>",
            Rates);

        // The address's scan runs to the page's end.
        static readonly string WanIp = Lines("var WANIP", "<p>1</p>", "<p>2</p>", "<p>3</p>", "<p>4</p>", "document.write(\"Jonas1Out1Online=184.1.2.3\");");

        [Fact]
        public void CW501InitialCheckReadsBothPages()
        {
            using (var router = new FakeWebRouter())
            {
                router.Pages[TestPage] = Lines("<html>", "Servicename: n", "addInfoHeader(\"bitte nicht beeinflussen\")");
                router.Pages[StatusPage] = Status;
                var dial = new CW501Dial(new WebUIHost(new ManualResetEvent(false)));

                Assert.Equal(0, dial.InitialCheck(router.Address));
                Assert.True(dial.m_bIsTOnlineProvider);
                Assert.True(dial.m_bIsWANConnected);
                Assert.Equal("84.1.2.3", dial.m_strWANIpAddr);
                Assert.Equal(1024, dial.m_lDownstreamBitRate);
                Assert.Equal(256, dial.m_lUpstreamBitRate);
                Assert.Equal(EINETSTATE.UNKNOWN, dial.m_eInetStatus);
            }
        }

        [Fact]
        public void UnexpectedHeaderEndsTheCheckBeforeTheStatusPage()
        {
            using (var router = new FakeWebRouter())
            {
                router.Pages[TestPage] = Lines("Servicename: x", "addInfoHeader(\"Funktionsumfang\")");
                router.Pages[StatusPage] = Status;
                var dial = new CW501Dial(new WebUIHost(new ManualResetEvent(false)));

                Assert.Equal(304, dial.InitialCheck(router.Address));
                Assert.False(dial.m_bIsTOnlineProvider);
                Assert.Equal(new[] { "GET " + TestPage }, router.Requests);
            }
        }

        [Fact]
        public void OnlineCheckFetchesOnlyTheStatusPage()
        {
            using (var router = new FakeWebRouter())
            {
                router.Pages[TestPage] = Lines("Servicename: n");
                router.Pages[StatusPage] = WanIp;
                var dial = new CW501Dial(new WebUIHost(new ManualResetEvent(false)));

                Assert.Equal(0, dial.OnlineCheck(router.Address));
                Assert.False(dial.m_bIsTOnlineProvider);
                Assert.True(dial.m_bIsWANConnected);
                Assert.Equal("84.1.2.3", dial.m_strWANIpAddr);
                Assert.Equal(new[] { "GET " + StatusPage }, router.Requests);
            }
        }

        [Fact]
        public void CW900InitialCheckExpectsItsOwnHeader()
        {
            using (var router = new FakeWebRouter())
            {
                router.Pages[TestPage] = Lines("Servicename: n", "addInfoHeader(\"Funktionsumfang\")");
                router.Pages[StatusPage] = Rates;
                var dial = new CW900Dial(new WebUIHost(new ManualResetEvent(false)));

                Assert.Equal(0, dial.InitialCheck(router.Address));
                Assert.True(dial.m_bIsTOnlineProvider);
                Assert.Equal(1024, dial.m_lDownstreamBitRate);

                router.Pages[StatusPage] = WanIp;
                Assert.Equal(0, dial.OnlineCheck(router.Address));
                Assert.Equal("84.1.2.3", dial.m_strWANIpAddr);

                router.Pages[TestPage] = Lines("addInfoHeader(\"bitte nicht beeinflussen\")");
                Assert.Equal(304, new CW900Dial(new WebUIHost(new ManualResetEvent(false))).InitialCheck(router.Address));
            }
        }

        [Fact]
        public void FetchErrorsMapToCodes()
        {
            var dial = new CW501Dial(new WebUIHost(new ManualResetEvent(false)));
            Assert.Equal(110, dial.OnlineCheck("http://127.0.0.1:" + FakeWebRouter.FreePort()));

            using (var router = new FakeWebRouter())
                Assert.Equal(304, dial.OnlineCheck(router.Address));
        }
    }
}
