/*
 * Reads an HTTP response body in chunks on callback threads for
 * CAsynHttpWebResponse.MakeAsyncResponse, which passes a ResponseState to BeginGetResponse.
 * RespCallback ends the response, keeps it and its stream in the state and starts the first read.
 * Each ReadCallBack decodes the received bytes as UTF-8, appends them to ResponseData and starts
 * the next read into the same buffer. A zero-byte read ends the chain, closes the stream and sets
 * allDone. Any exception is stored in eException and also sets allDone, so the waiting caller
 * wakes and rethrows it.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Fendavel.RtrAgent
{
    public sealed class WebResponse_BeginGetResponse
    {			
        private ManualResetEvent eTR064Event;
        // create a event handle
        public static ManualResetEvent allDone = new ManualResetEvent(false);

        // maximum bytes
        public static int BUFFER_SIZE = 1024;
        
        public WebResponse_BeginGetResponse(ManualResetEvent bEvent)
        { 
            eTR064Event = bEvent;
        }
		
        public static void RespCallback(IAsyncResult asynchronousResult)
        {
            ResponseState responseState = asynchronousResult.AsyncState as ResponseState;
            Stream responseStream;
            WebRequest request = responseState.request;
            try
            {
                responseState.response = request.EndGetResponse(asynchronousResult);
                responseStream = responseState.response.GetResponseStream();
                responseState.responseStream = responseStream;
                // The read length must not exceed the length of ResponseState.bufferRead, which is
                // also 1024, or BeginRead throws.
                responseStream.BeginRead(responseState.bufferRead, 0, WebResponse_BeginGetResponse.BUFFER_SIZE , new AsyncCallback(ReadCallBack), responseState);
            }			
            catch (Exception ex)
            {
                // close open connection, if any!
                if (null != responseState.responseStream)
                {
                    // responseStream is set only after GetResponseStream succeeds, so if
                    // EndGetResponse fails there is no stream to close.
                    responseState.responseStream.Close();
                }
                responseState.eException = ex;
                responseState.allDone.Set();
            }
        }
        // Callback used by BeginRead() to process the received HTTP response
        public static void ReadCallBack(IAsyncResult asyncResult)
        {
            Stream responseStream ;	
            ResponseState rs = asyncResult.AsyncState as ResponseState ;		
            responseStream = rs.responseStream ;
            //Read BUFFER_SIZE at a time.
            try
            {		
                // EndRead returns how many bytes were copied into bufferRead, from 0 up to
                // BUFFER_SIZE; 0 means the whole body has arrived.
                int bytesRead = responseStream.EndRead(asyncResult) ;
                // Read the HTML page.
                if(bytesRead > 0)
                {
                    try
                    {		
                        String strReceived ;				
                        Encoding encoding = Encoding.UTF8 ;		            
                        strReceived = encoding.GetString(rs.bufferRead, 0, bytesRead);
                        rs.ResponseData.Append(strReceived) ;
                        // Reusing the same buffer is fine because its contents were appended to
                        // ResponseData before this next read starts.
                        responseStream.BeginRead(rs.bufferRead, 0, WebResponse_BeginGetResponse.BUFFER_SIZE , new AsyncCallback(ReadCallBack), rs);
                    }
                    catch(Exception ex)
                    {
                        // end current read
                        responseStream.Close() ;
                        rs.eException = ex;
                        rs.allDone.Set();
                    }
                }	
                else
                {
                    // end current read
                    responseStream.Close() ;
                    // This is the only path that ends without an error; MakeAsyncResponse then
                    // wraps ResponseData in a StringReader.
                    rs.allDone.Set();	
                }
            }
            catch (Exception ex)
            {
                responseStream.Close() ;
                rs.eException = ex;
                // The exception is stored before allDone is set, so MakeAsyncResponse sees it as
                // soon as its wait returns.
                rs.allDone.Set();
            }		
        }       
    } // sealed class WebResponse_BeginGetResponse
}
