/*
 * Writes an XML document as the body of an HTTP request once its request stream is ready, ending
 * the wait in CAsynHttpWebRequest.MakeAsyncRequest. That method passes a RequestState to
 * BeginGetRequestStream, and WriteCallBack takes the request and document from it. It saves the
 * document into the stream, closes the writer and stream, and sets the state's allReqDone event.
 * On failure it stores the exception in the state for MakeAsyncRequest to rethrow.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using System.Threading;

namespace Fendavel.RtrAgent
{
    public sealed class WebRequest_BeginGetRequest
    {
        private ManualResetEvent eTR064Event;
        // create a event handle
        public static ManualResetEvent allReqDone = new ManualResetEvent(false);

        // maximum bytes
        public static int BUFFER_SIZE = 1024;

        public WebRequest_BeginGetRequest(ManualResetEvent bEvent)
        {
            eTR064Event = bEvent;
        } // WebRequest_BeginGetRequest	
		
        public static void WriteCallBack(IAsyncResult asyncResult)
        {			
            StreamWriter streamWriter = null ;
            Stream stream = null ;
            RequestState requestState = asyncResult.AsyncState as RequestState;
            HttpWebRequest request = requestState.request;
            XmlDocument doc = requestState.xmlDocument ;
            try
            {
                stream = request.EndGetRequestStream(asyncResult) ;
                streamWriter = new StreamWriter(stream) ;						
                doc.Save(streamWriter) ;
                streamWriter.Close();
                stream.Close();
                requestState.allReqDone.Set();
            }
            catch (Exception ex)
            {
                if (null != streamWriter)
                {
                    streamWriter.Close() ;		
                }	
                if (null != stream)
                {
                    stream.Close(); 
                }
                requestState.eException = ex;
                // The event is set on failure too, so MakeAsyncRequest does not wait out its full
                // 30 second timeout.
                requestState.allReqDone.Set();
            }
        } // WriteCallBack		
    }
}
