using System;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using System.Threading;

namespace Fendavel.RtrAgent
{
    // class to maintain all necessary asynchronous for writing content
    public sealed class RequestState
    {
        // maximum bytes
        private static int BUFFER_SIZE = 1024;
        public HttpWebRequest request;
        public XmlDocument xmlDocument;
        public Exception eException;
        // signalled when this request's body has been written or has failed
        public ManualResetEvent allReqDone;
        
        public RequestState()
        {
            request = null;
            xmlDocument = null;
            allReqDone = new ManualResetEvent(false);
        } // RequestState	
    } // sealed class RequestState
    
    public sealed class CAsynHttpWebRequest : System.IDisposable
    {	
        private RequestState requestState;
        
        public CAsynHttpWebRequest()
        {
            requestState = new RequestState();
        }

        public CAsynHttpWebRequest(XmlDocument xmlDocument) : this()
        {
            requestState.xmlDocument = xmlDocument;
        }
        
        /**
        * Make an Asynchronuous HttpRequest by the given method and 
        * by the given URI
        * only HTTP/HTTPS supported
        */		
        public bool MakeAsyncRequest(HttpWebRequest objHTTPReq, ref Exception eException, ManualResetEvent bEvent)
        {
            bool bHttpReqSuccess = false ;
            requestState.request = objHTTPReq;
            requestState.eException = null;
            requestState.allReqDone.Reset();
            IAsyncResult asyncResult = objHTTPReq.BeginGetRequestStream(new AsyncCallback(WebRequest_BeginGetRequest.WriteCallBack),requestState);
            if (null != asyncResult)
            {
                // wait here with timeout until WriteCallBack() has been called!
                ManualResetEvent[] globalHandles = {
                                requestState.allReqDone,
                                bEvent
                            };

                int nResult = WaitHandle.WaitAny(globalHandles , 30000, false);
                requestState.allReqDone.Reset();
                bHttpReqSuccess = (0 == nResult);
            }	
            // is there an error from the WriteCallBack() function
            if (null != requestState.eException)
            {		
                throw requestState.eException; // NOT SUCCESSFUL!		
            }
			
            return bHttpReqSuccess;
        } // MakeAsyncRequest
		
        void ReleaseUnManagedResources()
        {
        } // ReleaseUnManagedResources

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseUnManagedResources();
            }
        } // Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        } // Dispose		
    } // sealed class CAsynHttpWebRequest
}
