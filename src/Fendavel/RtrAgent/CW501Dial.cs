/*
 * Reads two web status pages of the second router model and fills fields inherited from
 * CSpeedPortDial with the provider flag, firmware, connection state, WAN address and line rates.
 * InitialCheck adds a test-page pass and firmware parsing to the status pass, which OnlineCheck
 * runs alone; both go through _checkRouter. Each page is read into a list of lines and walked with
 * one index, which the _process helpers move through ref as they take more lines. Unlike the
 * reader for the other model, the table-cell handler here parses the state and address from the
 * trigger line itself. The rate handler also accepts the value either on the line after the label
 * or on the line after that.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.Win32;
using App.Discovery;

namespace Fendavel.RtrAgent
{
	/////////////////////////////////////////////
	#region CREATION-DATE: 14.11.03
	/**
	*			Name:		CW501Dial
	*
	*			Type:		Implementation
	*
	*			Purpose:	Class provides specialized functions to query the
	*						webpages of the speedport w501 dsl router.
	*
	*/
	#endregion
	////////////////////////////////////////////
	sealed public class CW501Dial : CSpeedPortDial, IDisposable
	{

		/// <summary>
		/// Default class constructor
		/// </summary>		
		#region CREATION-DATE: 14.11.03
		/**
		*			Name:		CW501Dial
		*
		*			Purpose:	constructor, initializes base class
		* 
		*			Type:		constructor
		*
		*/
		#endregion		
		public CW501Dial(WebUIHost host) : base(host)
		{
			// Start with no provider, no WAN connection and an unknown state, so the fields have
			// defined values before any check runs.
			m_bIsTOnlineProvider		= false;
			m_bIsWANConnected			= false;
			m_eInetStatus				= EINETSTATE.UNKNOWN;
		}

		#region CREATION-DATE: 14.11.03
		/**
		*			Name:	_releaseResources()
		*
		*			Type:	private helper function
		*
		*			Purpose:	cleanup on dispose
		*
		*/
		#endregion
		private void _releaseResources()
		{
		}
		/// <summary>
		/// checks for nessecary informations
		/// </summary>
		/// <param name="strRouterAddr">the router address</param>
		/// <returns>0 = ok, otherwise an error code</returns>
		#region CREATION-DATE: 31.12.03
		/**
		*			Name:	InitialCheck()
		*
		*			Type:	public function
		*
		*/
		#endregion
		public override int InitialCheck(string strRouterAddr)
		{
			// Passing true adds the test-page pass and lets the status pass handle firmware lines.
			return _checkRouter(strRouterAddr, true);
		}
		/// <summary>
		/// checks for online/ offline status
		/// </summary>
		/// <param name="strRouterAddr">the router address</param>
		/// <returns>0 = ok, otherwise an error code</returns>
		#region CREATION-DATE: 31.12.03
		/**
		*			Name:	OnlineCheck()
		*
		*			Type:	public function
		*
		*/
		#endregion
		public override int OnlineCheck(string strRouterAddr)
		{			
			// Passing false reads only the status page; the provider flag and firmware keep their
			// last values.
			return _checkRouter(strRouterAddr, false);
		}
		#region CREATION-DATE: 31.12.03
		/**
		*			Name:	_checkRouter()
		*
		*			Type:	function
		*
		*			Purpose:	queries the router pages
		*
		*/
		#endregion
		private int _checkRouter(string strRouterURL, bool bIsInitial)
		{
			int				iErrorCode;


			object				[] objects = {};
			// The format string has no placeholders, so the empty array only lets the text be
			// written as it is; the leaving message appears only on success.
			Ouput.WriteLine(string.Format("Function called: Fendavel.RtrAgent::CW501Dial::ex", objects));
			// Any exception from fetching or from a helper, including an index past a list's end
			// or a failed number conversion, ends the check in the catch below.
			try
			{

				/// <FIRMWARE_CHECK>
				if(true == bIsInitial)
				{
					// The test page is fetched only on the initial check.
					string				strFuncURL				= strRouterURL + "/cgi/test.cgi?show=co&get=5";
					TextReader			txrdAnswer				= m_WebUIHost.getWebPage(strFuncURL);
					ArrayList			arlAnswer				= new ArrayList(100);
					string				strAnswerLine			= null;
				
					// get the answer
					while((strAnswerLine = txrdAnswer.ReadLine()) != null)
						arlAnswer.Add(strAnswerLine);

					// parse the lines
					for(int i = 0; i < arlAnswer.Count; )
					{
						// i is advanced before the line is examined, so it always points one past
						// the line in hand.
						string			strLine					= arlAnswer[i++] as string;

						if(null == strLine)
							break;

						// lines starting with a slash are skipped...
						if((strLine.Length >= 2) && ('/' != strLine[0]) && ('/' != strLine[1]))
						{
							// A line is skipped if it is shorter than two characters or if either
							// of its first two characters is '/'.
							int		iPosition					= 0;


							// check if TOnline is the provider
							if(-1 != (iPosition = strLine.IndexOf("Servicename: ")))
								_processTOnlineLine(strLine, iPosition);

							// check for the firmware
							else if(-1 != (iPosition = strLine.IndexOf("addInfoHeader")))
							{
								// A header line without the expected text ends the check at once
								// with 304, before the status page is fetched and without the
								// leaving message. Servicename is tested first, so a line with
								// both markers only sets the provider flag.
								if(-1 == strLine.IndexOf("nicht beeinflussen"))
									return 304;
							}
						}
					}
				}
				////////////////



				/// <STATUS CHECK>
				string				strFuncURL2				= strRouterURL + "/cgi/getcl.exe?InetStat&WANIP";
				// The status page is fetched on every check.
				TextReader			txrdAnswer2				= m_WebUIHost.getWebPage(strFuncURL2);
				ArrayList			arlAnswer2				= new ArrayList(100);
				string				strAnswerLine2			= null;
				
				// get the answer
				while((strAnswerLine2 = txrdAnswer2.ReadLine()) != null)
					arlAnswer2.Add(strAnswerLine2);

				// reset the internet status
				m_eInetStatus					= EINETSTATE.UNKNOWN;

				// parse the lines
				for(int i = 0; i < arlAnswer2.Count; )
				{
					// Because m_eInetStatus was reset above, a page with no status marker leaves
					// it as UNKNOWN.
					string			strLine					= arlAnswer2[i++] as string;

					if(null == strLine)
						break;

					// lines starting with a slash are skipped...
					if((strLine.Length >= 2) && ('/' != strLine[0]) && ('/' != strLine[1]))
					{
						// Only the first matching marker in this chain handles a line. A line with
						// both "InetStat=" and "WANIP" therefore goes to _processInetStatLine, and
						// the table-cell marker is reached only when neither address marker
						// matches. The helpers' return values are not used.
						int		iPosition					= 0;

						// 2nd attempt for the firmaware version
						if((true == bIsInitial) && (-1 != (iPosition = strLine.IndexOf("PageContent="))))
							iErrorCode					= _processFirmwareLine(arlAnswer2, ref i, strLine);
						// check if WAN is connected
						else if(-1 != (iPosition = strLine.IndexOf("InetStat=")))
							iErrorCode					= _processInetStatLine(arlAnswer2, ref i, strLine);
						// 
						else if(-1 != (iPosition = strLine.IndexOf("WANIP")))
							iErrorCode					= _processWANIPLine(arlAnswer2, ref i, strLine);
						// 
						else if(-1 != (iPosition = strLine.IndexOf("explorer.htm")))
							iErrorCode					= _processWANIPLine(arlAnswer2, ref i, strLine);
						// check if WAN is connected
						else if(-1 != (iPosition = strLine.IndexOf("<td bgcolor=\"#FFFFFF\" width=\"145\" >")))
							iErrorCode					= _processWANIPLineInput(arlAnswer2, ref i, strLine, iPosition);
						// check for the bit rates
						else if(-1 != (iPosition = strLine.IndexOf("InetStat():")))
							iErrorCode					= _processBitRateLine(arlAnswer2, ref i, strLine, iPosition);
					}
				}
				////////////////
			}
			catch(System.Exception e)
			{
				// The code from errorHandler is returned without the leaving message.
				return errorHandler(e);
			}
			Ouput.WriteLine(string.Format("Leaving Fendavel.RtrAgent::CW501Dial::ex", objects));
			// 0 means both pages were read and walked, not that any value was found.
			return 0;
		}



		#region CREATION-DATE: 03.01.04
		/**
		*			Name:	_processFirmwareLine()
		*
		*			Type:	private helper function
		*
		*			Purpose:	extract firmware version
		*
		*/
		#endregion
		private int _processFirmwareLine(ArrayList arlAnswer, ref int i, string strLine)
		{
			// firmware in the next line
			int				iPosition				= strLine.IndexOf(EmbeddedResources.ak(12548));
			// First form: the version is on the next line, which is consumed.
			if(-1 != iPosition)
			{
				string		strAnswerLine			= (i < arlAnswer.Count ? arlAnswer[i++] : null) as string;
				if(null != strAnswerLine)
				{
					iPosition						= strAnswerLine.IndexOf("=\"");
					if(-1 != iPosition)
					{
						// Reading starts four characters after the start of "=\"" and stops before
						// "\");".
						iPosition					+= 4;
						int		iEndPosition		= strAnswerLine.IndexOf("\");", iPosition);
						if(-1 != iEndPosition)
							m_strFirmware			= strAnswerLine.Substring(iPosition, iEndPosition-iPosition);
					}
				}
			}

			// firmware in the 2. following line
			iPosition								= strLine.IndexOf(EmbeddedResources.ak(12613), 0);
			// Second form: it is tested even when the first form matched, and starts from the
			// current i.
			if(-1 != iPosition)
			{
				string		strAnswerLine			= (++i < arlAnswer.Count ? arlAnswer[i] : null) as string;
				if(null != strAnswerLine)
				{
					iPosition						= strAnswerLine.IndexOf(EmbeddedResources.ak(12660));
					if(-1 != iPosition)
					{
						// The value starts 19 characters after the marker's start, ends before the
						// closing marker and is cut at a third marker when present.
						iPosition					+= 19;
						int		iEndPosition		= strAnswerLine.IndexOf(EmbeddedResources.ak(12699), iPosition);
						if(-1 != iEndPosition)
						{
							m_strFirmware			= strAnswerLine.Substring(iPosition, iEndPosition-iPosition);
							iPosition				= m_strFirmware.IndexOf(EmbeddedResources.ak(12712));
							if(-1 != iPosition)
								m_strFirmware		= m_strFirmware.Substring(0, iPosition);
						}
					}
				}
			}
			// Always returns 1; a miss leaves m_strFirmware unchanged.
			return 1;
		}

		#region CREATION-DATE: 03.01.04
		/**
		*			Name:	_processInetStatLine()
		*
		*			Type:	private helper function
		*
		*			Purpose:	extract WAN access status
		*
		*/
		#endregion
		private int _processInetStatLine(ArrayList arlAnswer, ref int i, string strLine)
		{
			// we are expecting the status digit in the 2. following line
			string		strAnswerLine			= (++i < arlAnswer.Count ? arlAnswer[i] : null) as string;
			// Because of the pre-increment, the line after the trigger is passed over and the
			// second following line is searched. i stays on that line, so the caller's loop
			// examines it again afterwards.
			if(null == strAnswerLine)
				return 1;

			int			iPosition				= strAnswerLine.IndexOf(EmbeddedResources.ak(12849));
			// Without the marker the state is left as it was.
			if(-1 == iPosition)
				return 1;

			// extract WAN access status
			int			iStatus					= Convert.ToInt32(strAnswerLine.Substring(iPosition+5, 1));

					
			// evaluate Wan Status number
			switch(iStatus)
			{
				// The digit five places after the marker start is mapped: 0 and 1 to no access
				// data, 2 to no DSL access, 3 to offline, 5 to connected. Digits without a case
				// keep the previous state. A marker at index 10 means the digit at index 15 is
				// read, and a non-digit there makes Convert.ToInt32 throw.
				case 0:
					m_eInetStatus	= EINETSTATE.NOACCESSDATA; break;
				case 1:
					m_eInetStatus	= EINETSTATE.NOACCESSDATA; break;
				case 2:
					m_eInetStatus	= EINETSTATE.NODSLACCESS; break;
				case 3:
					m_eInetStatus	= EINETSTATE.INETOFFLINE; break;
				case 5:
					m_eInetStatus	= EINETSTATE.INETCONNECTED; break;
			}
			return 1;
		}
		#region CREATION-DATE: 03.01.04
		/**
		*			Name:	_processWANIPLine()
		*
		*			Type:	private helper function
		*
		*			Purpose:	extract IP address of WAN connection
		*
		*/
		#endregion
		private int _processWANIPLine(ArrayList arlAnswer, ref int i, string strLine)
		{
			int				iNumLinesToRead				= 0;
			int				iNumCharsToRead				= 4;
			int				iPosition					= 0;


			// init values
			// the first 4 lines are skipped, at most 11 lines are read
			iNumLinesToRead				= 10;
			// Both counters drop once per line read. The first four lines are only counted, the
			// fifth is the first examined, and the loop ends after the eleventh, so at most seven
			// lines are checked. The flag is cleared so that it reflects only this scan.
			m_bIsWANConnected			= false;
			while(true)
			{
				string			strAnswerLine			= (i < arlAnswer.Count ? arlAnswer[i++] : null) as string;

				// A null entry ends the scan before the counters move.
				if(null == strAnswerLine)
					break;

				--iNumCharsToRead;
				--iNumLinesToRead;


				// check line is outside csript-interpreter region and limits reached
				if((strAnswerLine.Length >= 2) && ('/' != strAnswerLine[0]) && ('/' != strAnswerLine[1]) && (0 > iNumCharsToRead))
				{
					// check if connected WAN NAT and germany?
					if(-1 != (iPosition = strAnswerLine.IndexOf("This page will automatically refresh")))
					{
						// The first status marker found on an examined line sets the state and
						// ends the scan; on each line the markers are tried in the order written.
						m_eInetStatus		= EINETSTATE.NODSLACCESS;
						break;
					}

					// check if connected WAN NAT
					if(-1 != (iPosition = strAnswerLine.IndexOf("Socket=0&amp;InetStat=2&amp;WANACC=-1")))
					{
						m_eInetStatus		= EINETSTATE.NODSLACCESS;
						break;
					}


					// check if we are conncected via router NAT
					if(-1 != (iPosition = strAnswerLine.IndexOf("InetStat=1")))
					{
						m_eInetStatus		= EINETSTATE.INETOFFLINE;
						break;
					}


					// check if we are conncected via router NAT
					if(-1 != (iPosition = strAnswerLine.IndexOf("<td bgcolor=\"#FFFFFF\" width=\"145\" >&nbsp;&nbsp;", 0)))
					{
						m_eInetStatus		= EINETSTATE.NOACCESSDATA;
						break;
					}


					// check if connected
					if(-1 != (iPosition = strAnswerLine.IndexOf("Jonas1Out1Online=1")))
					{
						// The online marker sets the flag but does not stop the scan, so a later
						// match replaces the address.
						m_bIsWANConnected	= true;
						if(-1 != iPosition)
						{
							// The address is read from the end of the marker up to "\");", or to
							// the end of the line if the closing text is not on it.
							iPosition					+= "Jonas1Out1Online=1".Length;
							int							iPosLast	= strAnswerLine.IndexOf("\");", iPosition);		// check if we've all data at this line...
							if(-1 != iPosLast)
							{
								// we've all data, since we've found "\");"
								m_strWANIpAddr				= strAnswerLine.Substring(iPosition, iPosLast-iPosition);
							}
							else	// wee've only got the starting tag ...
								m_strWANIpAddr				= strAnswerLine.Substring(iPosition);
						}
					}
				}

				// line limit reached
				if(0 > iNumLinesToRead)
					break;
			}
			// Always returns 1.
			return 1;
		}
		#region CREATION-DATE: 03.01.04
		/**
		*			Name:	_processWANIPLineInput()
		*
		*			Type:	private helper function
		*
		*			Purpose:	extract WAN access status and IP address
		*
		*/
		#endregion
		private int _processWANIPLineInput(ArrayList arlAnswer, ref int i, string strLine, int iPosition)
		{
			/// <STATUS>
			// skip the table cell tag ...
			iPosition			+= "<td bgcolor=\"#FFFFFF\" width=\"145\" >".Length;
			//////////



			/// <IP EXTRACT>
			int				iStartPosition		= strLine.IndexOf("=\"", iPosition);	
			// Only the trigger line is parsed and i is not moved, so the caller continues with the
			// next line. If there is no "=\"" after the cell tag, nothing changes.
			if(-1 == iStartPosition)
				return 1;

			// The text starts four characters after the start of "=\"".
			iStartPosition						+= 4;
			int				iEndPosition		= strLine.IndexOf("\");", iStartPosition);
			// Without a closing "\");" nothing is set, and m_bIsWANConnected keeps its earlier
			// value.
			if(-1 != iEndPosition)
			{
				string		strStatus			= strLine.Substring(iStartPosition, iEndPosition-iStartPosition);

				// check if connected
				m_bIsWANConnected				= false;
				// The flag is cleared before the search so that it reflects only this line's text.
				int			iPos				= strStatus.IndexOf("Jonas1Out1Online=1");
				if(-1 != iPos)
					m_bIsWANConnected			= true;

				// When offline, all three status tests run, so the last one that matches wins;
				// text with both the refresh notice and "InetStat=1" ends as INETOFFLINE. When
				// online, the address is read from the end of the marker to "\");" or to the
				// text's end, and Math.Min keeps that start within the text's length.
				if(true == m_bIsWANConnected)
				{
					iPos						+= "Jonas1Out1Online=1".Length;
					int		iPosLast			= strStatus.IndexOf("\");", iPos);
					if(-1 != iPosLast)
						m_strWANIpAddr			= strStatus.Substring(iPos, iPosLast-iPos);
					else
						m_strWANIpAddr			= strStatus.Substring(Math.Min(iPos, strStatus.Length));
				}
				else
				{
					// check if connected WAN NAT and germany?
					if(-1 != strStatus.IndexOf("This page will automatically refresh"))
						m_eInetStatus			= EINETSTATE.NODSLACCESS;

					// check if connected WAN NAT
					if(-1 != strStatus.IndexOf("Socket=0&amp;InetStat=2&amp;WANACC=-1"))
						m_eInetStatus			= EINETSTATE.NODSLACCESS;

					// check if we are conncected via router NAT
					if(-1 != strStatus.IndexOf("InetStat=1"))
						m_eInetStatus			= EINETSTATE.INETOFFLINE;
				}
			}
			// Always returns 1.
			return 1;
		}
		#region CREATION-DATE: 03.01.04
		/**
		*			Name:	_processTOnlineLine(string xx, int iPosition)
		*
		*			Type:	private helper function
		*
		*			Purpose:	check if TOnlineservice provider is used.
		*
		*/
		#endregion
		private int _processTOnlineLine(string strLine, int iPosition)
		{
			// "Servicename: " is 13 characters long, so the character right after it is read; a
			// label found at index 0 means index 13 is read.
			iPosition			+= "Servicename: ".Length;

			string				strBuffer	= strLine.Substring(iPosition, 1);
			// Only a lowercase "n" sets the flag, and anything else clears it; if the line ends
			// right after the label, Substring throws.
			if(true == strBuffer.Equals("n"))
				m_bIsTOnlineProvider	= true;
			else
				m_bIsTOnlineProvider	= false;
			return 1;
		}
		#region CREATION-DATE: 03.01.04
		/**
		*			Name:		_processBitRateLine()
		*
		*			Type:		private helper function
		*
		*			Purpose:	extract up/ downstream datarates
		*
		*/
		#endregion
		private int _processBitRateLine(ArrayList arlAnswer, ref int i, string strLine, int iPosition)
		{
			// Labels are searched from the third line after the trigger, once iNumLinesToRead is
			// below zero. The scan ends when iNumLinesToRead2 drops below zero, after thirteen
			// counted lines, with consumed value lines counted too.
			int				iNumLinesToRead				= 2;
			int				iNumLinesToRead2			= 12;


			while(true)
			{
				string			strAnswerLine			= (i < arlAnswer.Count ? arlAnswer[i++] : null) as string;

				if(null == strAnswerLine)
					break;

				--iNumLinesToRead;
				--iNumLinesToRead2;

				// check line is outside csript-interpreter region and limits reached
				if((strAnswerLine.Length > 1) && ('/' != strAnswerLine[0]) && ('/' != strAnswerLine[1]) && (0 > iNumLinesToRead))
				{		
					// check for Downstreambit rate
					iPosition			= strAnswerLine.IndexOf("DownstreamBitRate/BitsPerSecond = ");
					// The value is on a later line, and every line taken for it is consumed and
					// counted.
					if(-1 != iPosition)
					{
						// get next line
						string		strAnswerLine2				= arlAnswer[i++] as string;

						// set counters...
						--iNumLinesToRead;
						--iNumLinesToRead2;


						// typ one parsing...
						if(-1 != strAnswerLine2.IndexOf("document.write(getStr("))
						{
							// parse the line...
							iPosition							= strAnswerLine2.IndexOf("=\"");
							// When the next line holds a getStr call, the value runs from four
							// characters after the start of "=\"" to the next ">"; a="xy1024>
							// yields 1024.
							iPosition							+= 4;
							int			iEndPosition			= strAnswerLine2.IndexOf(">", iPosition);		// end of string not read => pasre error then...
							if(-1 != iEndPosition)
							{
								string		strDummy				= strAnswerLine2.Substring(iPosition, iEndPosition-iPosition);
								m_lDownstreamBitRate				= Convert.ToInt32(strDummy);
							}
						}
						else
						{
							// value is in the following line
							string		strAnswerLine3				= arlAnswer[i++] as string;

							// set counters...
							--iNumLinesToRead;
							--iNumLinesToRead2;

							// parse the line...
							iPosition							= strAnswerLine3.IndexOf("value=");
							// Otherwise one more line is taken and the value starts eight
							// characters after the start of "value=", up to the next ">";
							// value="x2048> yields 2048. Non-numeric text makes Convert.ToInt32
							// throw.
							iPosition							+= 8;
							int			iEndPosition			= strAnswerLine3.IndexOf(">", iPosition);		// end of string not read => pasre error then...
							if(-1 != iEndPosition)
							{
								string		strDummy				= strAnswerLine3.Substring(iPosition, iEndPosition-iPosition);
								m_lDownstreamBitRate				= Convert.ToInt32(strDummy);
							}
						}
						// continue skips the hard-limit test for this pass, and iNumLinesToRead is
						// not reset, so the upstream search can begin on the very next line.
						continue;
					}


					// check for upstream bit rate
					iPosition					= strAnswerLine.IndexOf("UpstreamBitRate/BitsPerSecond = ");
					// The upstream value is read in the same two layouts as the downstream value.
					if(-1 != iPosition)
					{
						// get next line
						string		strAnswerLine2				= arlAnswer[i++] as string;

						// set counters...
						--iNumLinesToRead;
						--iNumLinesToRead2;


						// typ one parsing...
						if(-1 != strAnswerLine2.IndexOf("document.write(getStr("))
						{
							// parse the line...
							iPosition							= strAnswerLine2.IndexOf("=\"");
							iPosition							+= 4;
							int			iEndPosition			= strAnswerLine2.IndexOf(">", iPosition);		// end of string not read => pasre error then...
							if(-1 != iEndPosition)
							{
								string		strDummy				= strAnswerLine2.Substring(iPosition, iEndPosition-iPosition);
								m_lUpstreamBitRate					= Convert.ToInt32(strDummy);
							}
						}
						else
						{
							// value is in the following line
							string		strAnswerLine3				= arlAnswer[i++] as string;

							// set counters...
							--iNumLinesToRead;
							--iNumLinesToRead2;

							// parse the line...
							iPosition							= strAnswerLine3.IndexOf("value=");
							iPosition							+= 8;
							int			iEndPosition			= strAnswerLine3.IndexOf(">", iPosition);		// end of string not read => pasre error then...
							if(-1 != iEndPosition)
							{
								string		strDummy				= strAnswerLine3.Substring(iPosition, iEndPosition-iPosition);
								m_lUpstreamBitRate					= Convert.ToInt32(strDummy);
							}
						}
						// continue again skips the hard-limit test for this pass.
						continue;
					}
				}



				// The hard limit is checked only on lines that carry no rate label.
				if(0 > iNumLinesToRead2)
					break;

			}
			// Always returns 1; rates that are not found keep their previous values.
			return 1;
		}
		protected void Dispose(bool bDispose)
		{
			// _releaseResources has no body, so disposing releases nothing held by this class.
			if(true == bDispose)
				_releaseResources();
		}

		#region IDisposable Member

		public void Dispose()
		{
			Dispose(true);
			// Keeps the runtime from finalizing the object once Dispose has run.
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
