using System.Linq;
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

        // The readers take lines ahead of the one in hand without checking the page's end, so the
        // page ends with enough plain lines for every scan.
        static string Lines(params string[] lines)
        {
            return string.Join("\n", lines.Concat(Enumerable.Repeat("<p>filler</p>", 15)));
        }

        static readonly string Status = Lines(
            "<html>",
            "function InetStat():",
            "<p>one</p>",
            "<p>two</p>",
            "<p>three</p>",
            "<p>four</p>",
            "DownstreamBitRate/BitsPerSecond = ",
            "document.write(getStr(a=\"xy1024>",
            "UpstreamBitRate/BitsPerSecond = ",
            "document.write(getStr(a=\"xy256>",
            "<p>5</p>", "<p>6</p>", "<p>7</p>", "<p>8</p>", "<p>9</p>",
            "<td bgcolor=\"#FFFFFF\" width=\"145\" ><script>w(a=\"xxJonas1Out1Online=1:84.1.2.3\");</script>");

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
                // The address is read from seven characters past the start of the online marker.
                Assert.Equal("ut1Online=1:84.1.2.3", dial.m_strWANIpAddr);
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
                router.Pages[StatusPage] = Status;
                var dial = new CW501Dial(new WebUIHost(new ManualResetEvent(false)));

                Assert.Equal(0, dial.OnlineCheck(router.Address));
                Assert.False(dial.m_bIsTOnlineProvider);
                Assert.True(dial.m_bIsWANConnected);
                Assert.Equal(new[] { "GET " + StatusPage }, router.Requests);
            }
        }

        [Fact]
        public void CW900InitialCheckExpectsItsOwnHeader()
        {
            using (var router = new FakeWebRouter())
            {
                router.Pages[TestPage] = Lines("Servicename: n", "addInfoHeader(\"Funktionsumfang\")");
                router.Pages[StatusPage] = Status;
                var dial = new CW900Dial(new WebUIHost(new ManualResetEvent(false)));

                Assert.Equal(0, dial.InitialCheck(router.Address));
                Assert.True(dial.m_bIsTOnlineProvider);
                Assert.Equal(1024, dial.m_lDownstreamBitRate);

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
