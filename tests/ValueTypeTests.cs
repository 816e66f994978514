using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using TOTR64.TOTR64Errors;
using Xunit;

namespace Fendavel.RtrAgent.Tests
{
    public class ValueTypeTests
    {
        [Fact]
        public void MacAddressEqualityIgnoresCase()
        {
            var lower = new MacAddress("00:1a:2b:3c:4d:5e");
            var upper = new MacAddress("00:1A:2B:3C:4D:5E");

            Assert.True(lower == upper);
            Assert.False(lower != upper);
            Assert.Equal(lower.GetHashCode(), upper.GetHashCode());
            Assert.NotEqual(lower, new MacAddress("00:1A:2B:3C:4D:5F"));
            Assert.True(new MacAddress("") == new MacAddress(null));
            Assert.False(lower == new MacAddress(""));
            Assert.False(lower == null);
            Assert.False(lower.Equals((object)"00:1a:2b:3c:4d:5e"));
        }

        [Fact]
        public void DoXXXEventArgsCopiesTheActionResult()
        {
            var result = new CTOTR64ActionResult { eResult = (int)E_ACTIONRESULT.CPEERROR, ulTR64Errorcode = 714u, strTR64Errordescription = "NoSuchEntryInArray" };
            var args = new TRtrAgentDoXXXEventArgs(result, 7, null, "GetInfo", true);

            Assert.Equal(E_ACTIONRESULT.CPEERROR, args.m_eResult);
            Assert.Equal(714u, args.m_ulTR64Errorcode);
            Assert.Equal("NoSuchEntryInArray", args.m_strTR64Errordescription);
            Assert.Equal("GetInfo", args.m_Actionname);
            Assert.True(args.m_configready);

            var empty = new TRtrAgentDoXXXEventArgs(null, 7, null, "GetInfo", true);
            Assert.Equal(0u, empty.m_ulTR64Errorcode);
            Assert.Null(empty.m_strTR64Errordescription);
            Assert.Null(empty.m_Actionname);
            Assert.False(empty.m_configready);
        }

        [Fact]
        public void XmlRequestIsPostedAndItsAnswerRead()
        {
            using (var router = new FakeWebRouter())
            {
                router.Pages["/upnp/control"] = "<answer>42</answer>";
                var doc = new XmlDocument();
                doc.LoadXml("<request>GetInfo</request>");
                var request = (HttpWebRequest)WebRequest.Create(router.Address + "/upnp/control");
                request.Method = "POST";
                request.ContentType = "text/xml";
                var done = new ManualResetEvent(false);
                Exception error = null;

                new CAsynHttpWebRequest(doc).MakeAsyncRequest(request, ref error, done);
                TextReader answer = new CAsynHttpWebResponse().MakeAsyncResponse(request, ref error, done);

                Assert.Equal("<answer>42</answer>", answer.ReadToEnd());
                Assert.Contains("<request>GetInfo</request>", router.LastBody);
            }
        }

        [Fact]
        public void EachResponseEndsOnItsOwnCancel()
        {
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                string address = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/";
                Func<ManualResetEvent, Task<TextReader>> wait = cancel => Task.Run(() =>
                {
                    Exception error = null;
                    return new CAsynHttpWebResponse().MakeAsyncResponse((HttpWebRequest)WebRequest.Create(address), ref error, cancel);
                });
                var cancelFirst = new ManualResetEvent(false);
                var cancelSecond = new ManualResetEvent(false);
                var first = wait(cancelFirst);
                var second = wait(cancelSecond);
                Thread.Sleep(300);

                cancelFirst.Set();
                var thrown = Assert.Throws<AggregateException>(() => first.Result);
                Assert.Equal(WebExceptionStatus.RequestCanceled, ((WebException)thrown.InnerException).Status);
                Thread.Sleep(300);
                Assert.False(second.IsCompleted);

                cancelSecond.Set();
                Assert.Throws<AggregateException>(() => second.Result);
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public void CertificatePolicyAcceptsOnlyCertificatesWithoutProblems()
        {
            var policy = new App.Discovery.ValidCertificatePolicy();
            Assert.True(policy.CheckValidationResult(null, null, null, 0));
            Assert.False(policy.CheckValidationResult(null, null, null, unchecked((int)0x800B0109)));
        }
    }
}
