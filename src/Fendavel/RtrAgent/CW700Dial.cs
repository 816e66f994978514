/*
 * Does the same job as the CW502TA reader, for a router whose page differs in four ways: rates end
 * at ';' instead of "kbits/s", the WAN flag comes from its own marker line rather than the status
 * code, the status codes map differently, and the WAN address is read too. DoOnline loads the page
 * into a list and scans each line. The provider, firmware and "<STRONG>@WRTM-" markers are looked
 * for only during InitialCheck. Each helper parses one line into an inherited field, and any
 * exception becomes the return value through errorHandler.
 */
using System;
using System.Collections;
using System.IO;
using App.Discovery;

namespace Fendavel.RtrAgent
{
	public sealed class CW700Dial : CSpeedPortDial, IDisposable
	{
		public CW700Dial( WebUIHost host ): base( host )
		{
			m_bIsTOnlineProvider= false;
			m_bIsWANConnected	= false;
			// Unlike CW502TADial the state starts as NOACCESSDATA, but DoOnline resets it to
			// UNKNOWN before each scan.
			m_eInetStatus		= EINETSTATE.NOACCESSDATA;
		}

		private void InvokeDispose()
		{
		}

		public override int InitialCheck(string strRouterAddr)
		{
			return DoOnline( strRouterAddr, true );
		}

		public override int OnlineCheck(string strRouterAddr)
		{
			return DoOnline( strRouterAddr, false );
		}

		private int DoOnline( string strRouterAddr, bool bIsInitialCheck)
		{
			int		nPos;
			int		i;
			string	strData;

			Ouput.WriteLine("CW700 attempting to fetch data from router."); // 訊息

			try
			{
				string strRequest		= strRouterAddr + EmbeddedResources.ak(13330);
				TextReader tr			= m_WebUIHost.getWebPage( strRequest );
				ArrayList al			= new ArrayList(100);
				string currLine			= tr.ReadLine(); 

				while( null != currLine)
				{
					al.Add( currLine );
					currLine = tr.ReadLine();
				}
				
				m_eInetStatus = EINETSTATE.UNKNOWN;

				for( i=0; i<al.Count; i++)
				{
					strData = al[i] as string;
					if( null == strData )
						break;

					if( strData.Length >= 2 )  
					{
						// Lines whose first or second character is '/' are skipped.
						if( '/' != strData[0] && '/' != strData[1] )
						{
							if( bIsInitialCheck )
							{
								if( -1 != (nPos = strData.IndexOf( "<STRONG>@WRTM-" )) )
								{
									if( -1 == strData.IndexOf( EmbeddedResources.ak(13614) ) )
									{
										return 304;
									}
									continue;
								}
								if( -1 != (nPos = strData.IndexOf( "<P ALIGN=center><B>" )) )
								{
									fetchProviderFlag( strData, nPos );
									continue;
								}
								if( -1 != (nPos = strData.IndexOf( "Romver =" )) )
								{
									fetchFirmwareVersion( al, ref i, strData ); // get sys HW info.
									continue;
								}
							}
							// Every branch ends with continue, so a line is handled only by the
							// first marker it contains, in this order.
							if( -1 != (nPos = strData.IndexOf( EmbeddedResources.ak(269) )) )
							{
								fetchWANConnected( strData, nPos );
								continue;
							}
							if( -1 != (nPos = strData.IndexOf( "m_pTOPInfo->internetStatus=" )) )
							{
								fetchInternetStatus( al, ref i, strData ); 
								continue;
							}
							if( -1 != (nPos = strData.IndexOf( "ADSL upstream synchronous rate", 0 )) )
							{
								fetchUpstreamRate( al, ref i, strData ); 
								continue;
							}
							if( -1 != (nPos = strData.IndexOf( "ADSL downstream synchronous rate", 0 )) )
							{
								fetchDownstreamRate( al, ref i, strData ); 
								continue;
							}
							if( -1 != (nPos = strData.IndexOf( "m_pTOPInfo->wan_ip=", 0 )) )
							{
								fetchWANIP( al, ref i, strData ); 
								continue;
							}
						} // end of format verification
					}
				} // end of for loop
			}
			catch(Exception currexcption)
			{
				return errorHandler(currexcption);
			}

			// At this point, we're done, basically.
			Ouput.WriteLine("Leaving doOnline().");
			return 0;
		}

		private int fetchProviderFlag(string strData, int nPst)
		{
			nPst += "<P ALIGN=center><B>".Length;
			string strFlag = strData.Substring( nPst, 1 );
			if( strFlag.Equals( EmbeddedResources.ak(13013) ) )
				m_bIsTOnlineProvider = true;
			else
				m_bIsTOnlineProvider = false;
			return 1;
		}

		private int fetchFirmwareVersion(ArrayList /* in */ al, ref int /* in/out */ nIdx, string strData)
		{
			int nPos	= strData.IndexOf("Romver =", 0);
			int nPosE;

			if(-1 != nPos)
			{
				nPos += "Romver =".Length;
				nPosE	= strData.IndexOf(";",nPos);
				if(-1 != nPosE)
				{
					 m_strFirmware = strData.Substring( nPos, nPosE - nPos );
				}
			}

			return 1;
		}

		/// <summary>
		/// The one character after the EmbeddedResources.ak(269) marker is compared with
		/// EmbeddedResources.ak(567) to set the WAN flag.
		/// </summary>
		private int fetchWANConnected(string strData, int nPst)
		{
			m_strFirmware = "";
			nPst += EmbeddedResources.ak(269).Length;
			string strFlag = strData.Substring( nPst, 1 );
			if( strFlag.Equals( EmbeddedResources.ak(567) ) )
				m_bIsWANConnected = true;
			else
				m_bIsWANConnected = false;
			return 1;
		}

		/// <summary>
		/// Reads the single character after the label without checking for ';'. For
		/// "m_pTOPInfo-&gt;internetStatus=7;" this gives INETCONNECTED, while 2, 3, 8 and 9 leave
		/// the state as found. Unlike CW502TADial it never sets the WAN flag, which comes only from
		/// fetchWANConnected.
		/// </summary>
		private int fetchInternetStatus(ArrayList /* in */ al, ref int /* in/out */ nIdx, string strData)
		{
			int nPos	= strData.IndexOf("m_pTOPInfo->internetStatus=", 0);

			nPos += "m_pTOPInfo->internetStatus=".Length;
			string	strConnectionStatus;

			strConnectionStatus = strData.Substring( nPos,1);
			switch(Convert.ToInt32(strConnectionStatus))
			{
				case 0:
					m_eInetStatus = EINETSTATE.NOACCESSDATA;			// no access data
					break;
				case 1:
					m_eInetStatus = EINETSTATE.BROKENACCESSDATA;		// broken access data
					break;
				case 4:
					m_eInetStatus = EINETSTATE.NODSLACCESS;				// no xDSL access
					break;
				case 5:
					m_eInetStatus = EINETSTATE.INETBLOCKED;				// internet blocked
					break;
				case 6:
					m_eInetStatus = EINETSTATE.INETOFFLINE;				// internet offline
					break;
				case 7:
					m_eInetStatus = EINETSTATE.INETCONNECTED;			// internet connected
					break;
			}
			return 1;
		}

		/// <summary>
		/// Takes the text between "m_pTOPInfo-&gt;wan_ip=" and the next ';'. Without a ';' the
		/// length turns negative, Substring throws, and DoOnline returns errorHandler's result.
		/// </summary>
		private int fetchWANIP(ArrayList /* in */ al, ref int /* in/out */ nIdx, string strData)
		{
			int nPos	= strData.IndexOf("m_pTOPInfo->wan_ip=", 0);

			if(-1 != nPos)
			{
				nPos += "m_pTOPInfo->wan_ip=".Length;
				int		nPosE;
				
				nPosE = strData.IndexOf(";",nPos);
				m_strWANIpAddr = strData.Substring( nPos, nPosE - nPos );
			}
			return 1;
		}

		/// <summary>
		/// For "ADSL upstream synchronous rate 1024;" the substring is " 1024", parsed as 1024. A
		/// line with no ';' after the label throws into DoOnline's handler.
		/// </summary>
		private int fetchUpstreamRate(ArrayList /* in */ al, ref int /* in/out */ nIdx, string strData )
		{
			int nPos		= strData.IndexOf("ADSL upstream synchronous rate",0);
			int nPosE;

			if(-1!=nPos)
			{
				nPos += "ADSL upstream synchronous rate".Length;
				nPosE = strData.IndexOf(";",nPos);
				string strUpstreamBitRate = strData.Substring( nPos, nPosE - nPos );
				m_lUpstreamBitRate = Convert.ToInt32(strUpstreamBitRate);

			}
			return 1;
		}

		/// <summary>
		/// Same parse as fetchUpstreamRate, written to m_lDownstreamBitRate.
		/// </summary>
		private int fetchDownstreamRate( ArrayList /* in */ al, ref int /* in/out */ nIdx, string strData )
		{
			int nPos		= strData.IndexOf("ADSL downstream synchronous rate",0);
			int nPosE;

			if(-1!=nPos)
			{
				nPos += "ADSL downstream synchronous rate".Length;
				nPosE = strData.IndexOf(";",nPos);
				string strDownstreamBitRate = strData.Substring( nPos, nPosE - nPos );
				m_lDownstreamBitRate = Convert.ToInt32(strDownstreamBitRate);

			}
			return 1;
		}

		protected void Dispose(bool disposing)
		{
			if( disposing )
				InvokeDispose();
		}

		/// <summary>
		/// Dispose(true) runs InvokeDispose, then the object is taken off the finalization queue.
		/// </summary>
		public void Dispose()
		{
			Dispose ( true );
			System.GC.SuppressFinalize ( this );
		}
	}
}
