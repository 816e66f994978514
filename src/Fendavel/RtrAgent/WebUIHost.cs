using System;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Fendavel.RtrAgent
{
    public sealed class WebUIHost : IDisposable
    {	
        // [WAIT handle]------------------->	
        private ManualResetEvent eTR064Event ;	

        // Hash table to avoid reload during the same task of refresh the page
        private Hashtable		 htPageCash;
        
        private ManualResetEvent connectDone;
        private ManualResetEvent sendDone;
        private ManualResetEvent receiveDone;

        // The response from the remote device.
        private static String response = String.Empty;

        public WebUIHost(ManualResetEvent bEvent)
        {
            connectDone = new ManualResetEvent(false);
            sendDone = new ManualResetEvent(false);
            receiveDone = new ManualResetEvent(false);	
            eTR064Event = bEvent;
            htPageCash = new Hashtable();
            response = String.Empty;
        }
		
        /// <summary>
        /// Is the web browser user interface aware of the router?
        /// Get the webpage from the given http uri
        /// </summary>
        /// <returns></returns>
        public TextReader getWebPage(string strUri)
        {												
            Exception	exception = null ;
            HttpWebRequest objHTTPReq ;
            TextReader objStreamReader = null ;		
            CAsynHttpWebResponse webResponse ;
            WebProxy proxy;
            if (true == htPageCash.Contains(strUri))
            {
                objStreamReader = new StringReader(htPageCash[strUri] as string);
            }
            else
            {
                objHTTPReq = (HttpWebRequest) HttpWebRequest.Create(strUri) ;
                proxy = new WebProxy();
                objHTTPReq.Proxy = proxy;
                objHTTPReq.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
                if (strUri.Contains("https://"))
                {			
                    System.Net.ServicePointManager.CertificatePolicy = new App.Discovery.ValidCertificatePolicy();
                    System.Net.ServicePointManager.CheckCertificateRevocationList = false;
                }
                webResponse = new CAsynHttpWebResponse();
                // set timeout to 10 seconds
                objHTTPReq.Timeout = 10000;        
                objStreamReader = webResponse.MakeAsyncResponse(objHTTPReq, ref exception, eTR064Event); 		
            }
            return objStreamReader;
        } // getWebPage

        public void ClearPageTable()
        {
            htPageCash.Clear();
            return;
        } // ClearPageTable

        public TextReader SocketSendReceive(String strIP, String strURL, int port)
        {	
            string speedPortRequest = "GET " + strURL + " HTTP/1.1\r\nHost: " + strIP + "\r\nConnection: close\r\nContent-Length: 0\r\n\r\n";

            byte[] bytes = Encoding.ASCII.GetBytes(speedPortRequest);

            Socket mysocket = connect(strIP, port);

            if (null == mysocket)
            {
                return null;
            }
            // Send test data to the remote device.
            sendDone.Reset();
            mysocket.BeginSend(bytes, 0, bytes.Length, SocketFlags.None,
                new AsyncCallback(SendCallback), mysocket);

            ManualResetEvent[] sendHandles = { sendDone, eTR064Event };
            int nResult = WaitHandle.WaitAny(sendHandles, 10000, false);

            // Receive the response from the remote device.
            if (0 == nResult) // send successfully !
            {
                string strResponse = "";
                // Create the state object.
                StateObject receiveSocketState = new StateObject();
                receiveSocketState.workSocket = mysocket;
                receiveDone.Reset();

                // Begin receiving the data from the remote device.
                mysocket.BeginReceive(receiveSocketState.buffer, 0, receiveSocketState.BufferSize, SocketFlags.None,
                    new AsyncCallback(ReceiveCallback), receiveSocketState);

                ManualResetEvent[] receiveHandles = { receiveDone, eTR064Event };
                nResult = WaitHandle.WaitAny(receiveHandles, 30000, false);

                if (0 == nResult)
                {
                    if (receiveSocketState.ReceivedText.Length > 1)
                    {
                        strResponse = receiveSocketState.ReceivedText.ToString();
                    }
                }
                mysocket.Close();
                return new StringReader(strResponse);
            }
            else
            {
                mysocket.Close();
                return null;
            }
        } // sendReceive

        // Esatblish the remote endpoint for the socket.
		private Socket
		connect(String ip, int port)
		{
			IPAddress ipAddress	 = new IPAddress(0);

			IPAddress.TryParse(ip, out ipAddress);

			IPEndPoint ipremoteEndPoint	= new IPEndPoint(ipAddress, port);

			// Create TCP/IP socket.
			Socket mySocket	= new Socket(ipremoteEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

			// Connect to the remote endpoint.
			connectDone.Reset();
				  
			mySocket.BeginConnect( ipremoteEndPoint, new AsyncCallback(ConnectCallback), mySocket);
			ManualResetEvent[] connectHandles = { connectDone, eTR064Event };
			int nResult = WaitHandle.WaitAny(connectHandles, 10000, false);
			if ((0 == nResult) && mySocket.Connected)
			{
				return mySocket;
			}
			mySocket.Close();
			return null;
		} // connect

		// Called by BeginConnect. This method just ends the connection.
		private void ConnectCallback(IAsyncResult connectAsynResult)
		{
			try
			{
				Socket client = (Socket) connectAsynResult.AsyncState;
				client.EndConnect(connectAsynResult);
			}
			catch (Exception)
			{
			}
			finally
			{
				// signal the main thread to continue.
				connectDone.Set();			
			}
		} // SocketConnectCallback

		// Send complete callback function
		private void SendCallback(IAsyncResult sendAsynResult)
		{
			try 
			{
				Socket client = (Socket) sendAsynResult.AsyncState;
				client.EndSend(sendAsynResult);                
			}
			catch (Exception) 
			{
			} 
			finally
			{
				// Signal the main thread to continue.
				sendDone.Set();
			}
		} // SocketSendCallback

		// Receive callback function
		private void ReceiveCallback(IAsyncResult receiveAsynResult)
		{
			try
			{
				// Retrieve the state object and the client socket 
				// from the asynchronous state object.
				StateObject state = (StateObject) receiveAsynResult.AsyncState;
				int bytesRead;
				Socket client = state.workSocket;					

				// Read data from the remote device.
				bytesRead = client.EndReceive(receiveAsynResult);
				if (bytesRead > 0) 
				{
					// There might be more data, so store the data received so far.                
					state.ReceivedText.Append(Encoding.ASCII.GetString(state.buffer, 0, bytesRead));
					// Get the rest of the data.
					client.BeginReceive(state.buffer, 0, state.BufferSize , SocketFlags.None,
						new AsyncCallback(ReceiveCallback), state);
				} 
				else
				{					
					receiveDone.Set();					
				}
			} 
			catch (Exception) 
			{
				receiveDone.Set();
			}
		} // SocketReceiveCallback
        /// <summary>
        /// Clean up procendure called by IDisposable.Dispose()
        /// </summary>
        void ReleaseUnManagedResources()
        {
        } // ReleaseUnManagedResources

        /// <summary>
        /// Core dispose method, manages actual resources
        /// </summary>
        /// <param name="disposing"> true if called by the class's programmer, false if called by the garbage collection</param>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseUnManagedResources();
            }
        } // Dispose

        /// <summary>
        /// normal resource deallocation during programm run time
        /// </summary>
        public void Dispose()
        {
            Dispose(true);            
            GC.SuppressFinalize(this);
        } // Dispose
    } // sealed class WebUIHost : IDisposable	
	
    /// <summary>
    ///  structure to keep the status of the DSL connection (speed port)
    /// </summary>	
    public class CSpeedPortDial
    {
        public WebUIHost m_WebUIHost ;
        public bool m_bIsTOnlineProvider ;
        public string m_strFirmware ;
        public bool m_bIsWANConnected ;
        public EINETSTATE m_eInetStatus ;
        public string m_strWANIpAddr ;
        public bool m_bWanIPDetectable;
        public int m_lUpstreamBitRate ;
        public int m_lDownstreamBitRate ;
        public CSpeedPortDial(WebUIHost host)
        {
            m_WebUIHost = host ;
            m_bIsTOnlineProvider = false ;
            m_strFirmware = "" ;
            m_bIsWANConnected = false;
            m_eInetStatus =  EINETSTATE.UNKNOWN;
            m_strWANIpAddr = "" ;
            m_bWanIPDetectable = true;
            m_lUpstreamBitRate = 0;
            m_lDownstreamBitRate = 0 ;
        }

        /// <summary>
        /// InitialCheck of the Speed Port / DSL info
        /// </summary>
        /// <param name="strRouterAddr">Router IP address to challenge</param>
        /// <returns>Result code accordingly: SPEED_PORT_ERR_SUCCESS, SPEED_PORT_ERR_UNDETECTED_NETWORK, SPEED_PORT_ERR_INVALID_URL, ...</returns>
        public virtual int InitialCheck(string strRouterAddr)
        {
            Debug.Assert(false, "Overide this Mehtod");
            return 0 ;
        }

        public virtual int OnlineCheck(string strRouterAddr)
        {
            Debug.Assert(false, "Overide this Mehtod");
            return 0 ;
        } // CSpeedPortDial.OnlineCheck            

        protected int errorHandler(Exception exception)
        {
            try
            {
                throw exception;
            }
            catch (NullReferenceException nullRefEx)
            {
                Ouput.WriteLine(string.Format("{0}", nullRefEx.Message));
                Debug.Assert(true);
                return 109;
            }
            catch (WebException webEx)
            {
                Ouput.WriteLine(string.Format("{0}", webEx.Message));

                switch (webEx.Status)
                {
                    case WebExceptionStatus.SendFailure:
                    case WebExceptionStatus.RequestCanceled:
                    case WebExceptionStatus.ConnectionClosed:
                    case WebExceptionStatus.SecureChannelFailure:
                    default:
                        return 205;
                    case WebExceptionStatus.ConnectFailure:
                    case WebExceptionStatus.ReceiveFailure:
                        return 110;
                    case WebExceptionStatus.ProtocolError:
                    case WebExceptionStatus.ServerProtocolViolation:
                        return 304;
                }

            }
            // otherwise, say it's going to network error
            catch (System.Net.Sockets.SocketException sockEx)
            {
                Ouput.WriteLine(string.Format("{0}", sockEx.Message)); 
                return 110;                
            }
            catch (RouterTR64CapableException rex)
            {
                Ouput.WriteLine(string.Format("{0}", rex.Message)); 
                return 323;
            }
            catch(Exception e)
            {
                Ouput.WriteLine(string.Format("{0}", e.Message)); 
                return 205;
            }
        } // errorHandler
	} // class CSpeedPortDial
}
