using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Fendavel.RtrAgent
{
    public sealed class CAsynHttpWebResponse : System.IDisposable
    {		
        // request state class
        private ResponseState responseState;
        
        public CAsynHttpWebResponse()
        {
            responseState = new ResponseState();			
        }
		
        // Makes a request to the server 
        public TextReader MakeAsyncResponse(HttpWebRequest objHTTPReq, ref Exception eException, ManualResetEvent bEvent)
        {
            TextReader txtReader = null;
            // set the web request instance to the request state structure            
            responseState.request = objHTTPReq;
            responseState.allDone.Reset();
            // reset the event to non signal - [WAIT handle]------------------->
            IAsyncResult asyncResult = objHTTPReq.BeginGetResponse(new AsyncCallback(WebResponse_BeginGetResponse.RespCallback), responseState);
            if (null != asyncResult)
            {
                // wait here with timeout until the response has been read!
                WaitHandle[] globalHandles = {
				responseState.allDone,
				bEvent
                } ;
                int nWaitResult = WaitHandle.WaitAny(globalHandles,30000,false);
                if (0 != nWaitResult)
                {
                    // timed out or cancelled: stop the request, so that no partial data is returned
                    objHTTPReq.Abort();
                    responseState.eException = new WebException("no response", WaitHandle.WaitTimeout == nWaitResult ? WebExceptionStatus.Timeout : WebExceptionStatus.RequestCanceled);
                }
                responseState.allDone.Reset();
                bEvent.Reset();
            }
            if (null != responseState.response)
            {       
                // close response stream on finish!
                responseState.response.Close();
            }
            if (responseState.ResponseData.Length > 0)
            {	            
                txtReader = new StringReader(responseState.ResponseData.ToString());
            } 
            // any error on the RespCallback will be in requestState.eException
            if (null != responseState.eException)
            {
                throw (responseState.eException);		
            }	
            return txtReader;
        }
		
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

        // A public method to clean or release unmanaged resources.
        public void Dispose()
        {
            // Object being disposed by the developer, so dispose both unmanaged and 
            // managed resources.
            Dispose(true);
            // Tell the CLR to not to finalize this object because 
            // all the resources taken care of here
            GC.SuppressFinalize(this);
        } // Dispose
    } // sealed class CAsynHttpWebResponse
}
