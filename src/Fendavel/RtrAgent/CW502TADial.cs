/*
 * Reads the router's status page and fills inherited status fields: the firmware version on the
 * initial check, the internet state, the WAN flag, m_bIsTOnlineProvider and the line rates. Both
 * public checks run DoOnline. DoOnline loads the page into a list, scans it line by line and hands
 * matching lines to private helpers, and each helper parses one line into a field. Any exception
 * becomes the return value through errorHandler, and fields already written keep their values.
 */
using System;
using System.Collections;
using System.IO;
using App.Discovery;

namespace Fendavel.RtrAgent
{
	public sealed class CW502TADial : CSpeedPortDial, IDisposable
	{
		/// <summary>
		/// The state starts as UNKNOWN, the same value a scan leaves when the page has no status
		/// line.
		/// </summary>
		public CW502TADial( WebUIHost host ) : base( host ) 
		{
			m_bIsTOnlineProvider= false;
			m_bIsWANConnected	= false;
			m_eInetStatus		= EINETSTATE.UNKNOWN;
		}

		private void InvokeDispose()
		{
		}

		public override int InitialCheck(string strRouterAddr)
		{
			return DoOnline( strRouterAddr,true );
		}

		public override int OnlineCheck(string strRouterAddr)
		{
			return DoOnline( strRouterAddr,false );
		}

		private int DoOnline( string strRouterAddr, bool bIsInitialCheck)
		{
			int		nPos;
			int		i;
			string	strData;

			m_bWanIPDetectable	= false;
			Ouput.WriteLine("CW502TA attempting to fetch data from router.");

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
				
				// Reset on each run so that a page without an internetStatus line never reports
				// the previous state.
				m_eInetStatus = EINETSTATE.UNKNOWN;

				for( i=0; i<al.Count;)
				{
					strData = al[i++] as string;
					if( null == strData )      //行為空則表示已沒有資料了
						break;

					if( strData.Length >= 2 )   //非空行
					{
						// Skips any line whose first or second character is '/', such as "// x" or
						// "</TD>".
						if( '/' != strData[0] && '/' != strData[1] )
						{
							if( bIsInitialCheck )
							{
								// Has no continue, so during the initial check each line still
								// goes through the marker tests below after the firmware lookup.
								fetchFirmwareVersion( al, ref i, strData ); // get sys HW info.
							}

							nPos = strData.IndexOf( "m_pTOPInfo->internetStatus=" );
							
							if( -1 != nPos )
							{
								fetchInternetStatus( al, ref i, strData );
								continue;
							}

							nPos = strData.IndexOf( "<P ALIGN=center><B>" );

							if( -1 != nPos )
							{
								fetchProviderFlag( strData, nPos );
								continue;
							}

							nPos = strData.IndexOf( "<STRONG>@WRTM-" );

							if( -1 != nPos )
							{
								if( -1 == strData.IndexOf( "^CIT^" ) )
								{
									return 304;
								}
								continue;
							}

							nPos = strData.IndexOf( "ADSL downstream synchronous rate" );//下線連接速度

							if( -1 != nPos )
							{
								// For "ADSL downstream synchronous rate 8000 kbits/s" the
								// substring is " 8000 ", which Convert.ToInt32 accepts with its
								// spaces, giving 8000. No continue follows, so one line can set
								// both rates.
								nPos += "ADSL downstream synchronous rate".Length; 
								int	nPosB = strData.IndexOf( "kbits/s" );
								if( -1 != nPosB )
								{
									m_lDownstreamBitRate = Convert.ToInt32(strData.Substring( nPos, nPosB - nPos ));
								}	
							}
							//上線(Upstream)連接速度
							nPos = strData.IndexOf( "ADSL upstream synchronous rate" );

							if( -1 != nPos )
							{
								nPos += "ADSL upstream synchronous rate".Length;
								int	nPosC = strData.IndexOf( "kbits/s" );
								if( -1 != nPosC )
								{
									m_lUpstreamBitRate = Convert.ToInt32(strData.Substring( nPos, nPosC - nPos ));
								}							
							}
						} // end of format verification
					  } // end of string.Length >= 2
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

		/// <summary>
		/// Leaves m_strFirmware unchanged when no ';' follows the label.
		/// </summary>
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
		/// Parses the one character after the label, and only if a ';' follows it. For
		/// "m_pTOPInfo-&gt;internetStatus=5;" the digit 5, like 6, gives INETCONNECTED and sets the
		/// WAN flag. Digits 7 to 9 leave the state as found, and a non-digit makes Convert.ToInt32
		/// throw into DoOnline's handler.
		/// </summary>
		private int fetchInternetStatus(ArrayList /* in */ al, ref int /* in/out */ nIdx, string strData)
		{
			m_bIsWANConnected	= false;

			int nPos	= strData.IndexOf("m_pTOPInfo->internetStatus=", 0);

			if(-1 != nPos)
			{
				nPos += "m_pTOPInfo->internetStatus=".Length;
				int		nPosE;
				string	strConnectionStatus;
			
				nPosE = strData.IndexOf(";",nPos);

				if(-1 != nPosE)
				{
					strConnectionStatus = strData.Substring( nPos,1);
					switch(Convert.ToInt32(strConnectionStatus))
					{
						case 0:
							m_eInetStatus = EINETSTATE.NOACCESSDATA;			// no access data
							break;
						case 1:
							m_eInetStatus = EINETSTATE.NODSLACCESS;				// no xDSL access
							break;
						case 2:
							m_eInetStatus = EINETSTATE.BROKENACCESSDATA;		// broken access data
							break;
						case 3:
							m_eInetStatus = EINETSTATE.INETBLOCKED;				// internet blocked
							break;
						case 4:
							m_eInetStatus = EINETSTATE.INETOFFLINE;				// internet offline
							break;
						case 5:
							m_eInetStatus = EINETSTATE.INETCONNECTED;			// internet connected
							m_bIsWANConnected = true;
							break;
						case 6:
							m_eInetStatus = EINETSTATE.INETCONNECTED;
							m_bIsWANConnected = true;
							break;
						default:
							break;
					}
				}
			}
			return 1;
		}

		/// <summary>
		/// The one character right after the tag is compared with EmbeddedResources.ak(13013).
		/// </summary>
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

		protected void Dispose(bool disposing)
		{
			if( disposing )
				InvokeDispose();           // CW502TADial
		}

		public void Dispose()
		{
			Dispose ( true );
			System.GC.SuppressFinalize ( this );
		}
	}
}
