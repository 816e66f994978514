/*
 * Reads two web status pages of one router model and stores what it finds in fields inherited from
 * CSpeedPortDial: the provider flag, firmware, connection state, WAN address and line rates.
 * InitialCheck and OnlineCheck both run _checkRouter, and only the initial run also reads the test
 * page and accepts firmware lines. _checkRouter reads each page completely into a list of lines
 * and then walks that list. When a line matches a marker, it is handed to a _process helper, which
 * takes further lines through the shared index passed by ref, so the walk resumes after them.
 * Results come back as codes: 0 on success, 304 for an unexpected page header, or whatever
 * errorHandler returns for an exception.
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
	*			Name:		CW900Dial
	*
	*			Type:		Implementation
	*
	*			Purpose:	Class provides specialized functions to query the
	*						webpages of the speedport w900 dsl router.
	*
	*/
	#endregion
	////////////////////////////////////////////
	sealed public class CW900Dial : CSpeedPortDial, IDisposable
	{

		/// <summary>
		/// Default class constructor
		/// </summary>		
		#region CREATION-DATE: 14.11.03
		/**
		*			Name:		CW900Dial
		*
		*			Purpose:	constructor, initializes base class
		* 
		*			Type:		constructor
		*
		*/
		#endregion		
		public CW900Dial(WebUIHost host) : base(host)
		{
			// Start with no provider, no WAN connection and an unknown state, so callers that read
			// the fields before the first check see these defaults; page fetches later go through
			// m_WebUIHost.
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
			// Passing true adds the test-page pass (provider flag and header check) and lets the
			// status pass accept firmware lines.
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
			// Passing false skips the test page and firmware lines, so only state, address and
			// rates are refreshed; the provider flag and firmware keep their last values.
			return _checkRouter(strRouterAddr, false);
		}
		/// <summary>
		/// queries the router pages
		/// </summary>
		/// <param name="strRouterURL">the router address</param>
		/// <param name="bIsInitial">true for the initial check</param>
		/// <returns>0 = ok, otherwise an error code</returns>
		#region CREATION-DATE: 31.12.03
		/**
		*			Name:	_checkRouter()
		*
		*			Type:	function
		*
		*/
		#endregion
		private int _checkRouter(string strRouterURL, bool bIsInitial)
		{
			int				iErrorCode;


			object				[] objects = {};
			// The format string has no placeholders, so the empty argument array just writes the
			// text as it is; the matching leaving message is written only on the success path.
			Ouput.WriteLine(string.Format("Function called: Fendavel.RtrAgent::CW900Dial::ex", objects));
			// Any exception from fetching or parsing ends the whole check in the catch below. This
			// includes an index past the end of a list or a failed number conversion inside a
			// helper.
			try
			{

				// The test page is fetched only on the initial check.
				if(true == bIsInitial)
				{
					string				strFuncURL				= strRouterURL + "/cgi/test.cgi?show=co&get=5";
					TextReader			txrdAnswer				= m_WebUIHost.getWebPage(strFuncURL);
					// All lines are read before parsing so that helpers can index ahead of the
					// current line.
					ArrayList			arlAnswer				= new ArrayList(100);
					string				strAnswerLine			= null;
				
					// get the answer
					while((strAnswerLine = txrdAnswer.ReadLine()) != null)
						arlAnswer.Add(strAnswerLine);

					// parse the lines
					for(int i = 0; i < arlAnswer.Count; )
					{
						// The index is advanced here, before the line is examined, so i always
						// points one past the line in hand.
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
								// An addInfoHeader line that lacks the expected text stops the
								// check at once with 304, so the status page is not read and no
								// leaving message is written. A line carrying Servicename is
								// tested first, so a line with both markers only sets the provider
								// flag.
								if(-1 == strLine.IndexOf("Funktionsumfang"))
									return 304;
							}
						}
					}
				}


					
				// The status page is fetched on every check, initial or not.
				string				strFuncURL2				= strRouterURL + "/cgi/getcl.exe?InetStat&WANIP";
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
					// Because m_eInetStatus was reset just above, a page that matches no status
					// marker ends this run as UNKNOWN rather than keeping the previous result.
					string			strLine					= arlAnswer2[i++] as string;

					if(null == strLine)
						break;

					// lines starting with a slash are skipped...
					if((strLine.Length >= 2) && ('/' != strLine[0]) && ('/' != strLine[1]))
					{
						// The else-if chain gives a line only to the first marker that matches, so
						// the order decides. For example, a line with both "InetStat=" and "WANIP"
						// goes to _processInetStatLine, and the plain table-cell marker is tried
						// only after both address markers.
						int		iPosition					= 0;

						// check for the firmware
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
						// 
						else if(-1 != (iPosition = strLine.IndexOf("<td bgcolor=\"#FFFFFF\" width=\"145\" >")))
							iErrorCode					= _processWANIPLineInput(arlAnswer2, ref i, strLine, iPosition);
						// check for the bit rates
						else if(-1 != (iPosition = strLine.IndexOf("InetStat():")))
							iErrorCode					= _processBitRateLine(arlAnswer2, ref i, strLine, iPosition);
					}
				}
			}
			catch(System.Exception e)
			{
				// The return code comes from errorHandler; the leaving message is not written on
				// this path.
				return errorHandler(e);
			}




			// normal exit
			Ouput.WriteLine(string.Format("Leaving Fendavel.RtrAgent::CW900Dial::ex", objects));
			// 0 means both pages were read and walked; it does not tell whether any marker was
			// found.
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
			// First form: the version sits in the next line, which is consumed by moving i on.
			if(-1 != iPosition)
			{
				string		strAnswerLine			= (i < arlAnswer.Count ? arlAnswer[i++] : null) as string;
				if(null != strAnswerLine)
				{
					iPosition						= strAnswerLine.IndexOf("=\"");
					if(-1 != iPosition)
					{
						// Reading starts four characters after the start of "=\"", that is two
						// characters past its end, and stops just before "\");".
						iPosition					+= 4;
						int		iEndPosition		= strAnswerLine.IndexOf("\");", iPosition);
						if(-1 != iEndPosition)
						{
							m_strFirmware			= strAnswerLine.Substring(iPosition, iEndPosition-iPosition);
							Ouput.WriteLine(string.Format(EmbeddedResources.ak(13135), m_strFirmware));
						}
					}
				}
			}

			// firmware in the 2. following line
			iPosition								= strLine.IndexOf(EmbeddedResources.ak(12613), 0);
			// Second form: this is tested even after the first form matched, and then continues
			// from wherever i now points.
			if(-1 != iPosition)
			{
				// Two lines are consumed and only the second is searched; i is left one past it.
				string		strAnswerLine			= (i < arlAnswer.Count ? arlAnswer[i++] : null) as string;
				if(null != strAnswerLine)
				{
					string	strAnswerLine2			= (i < arlAnswer.Count ? arlAnswer[i++] : null) as string;
					if(null != strAnswerLine2)
					{
						iPosition					= strAnswerLine2.IndexOf(EmbeddedResources.ak(12660));
						if(-1 != iPosition)
						{
							// The value begins 19 characters after the marker's start and ends
							// before the closing marker; it is then cut short at a third marker if
							// one is present.
							iPosition				+= 19;
							int	iEndPosition		= strAnswerLine2.IndexOf(EmbeddedResources.ak(12699), iPosition);
							if(-1 != iEndPosition)
							{
								m_strFirmware		= strAnswerLine2.Substring(iPosition, iEndPosition-iPosition);
								iPosition			= m_strFirmware.IndexOf(EmbeddedResources.ak(12712));
								if(-1 != iPosition)
									m_strFirmware	= m_strFirmware.Substring(0, iPosition);
							}
						}
					}
				}
			}
			// Always returns 1; if nothing is found, m_strFirmware keeps its value.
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
			string		strAnswerLine			= (i < arlAnswer.Count ? arlAnswer[i++] : null) as string;
			if(null == strAnswerLine)
				return 1;

			// The line right after the trigger is passed over and the next one is searched; i ends
			// one past it, so the caller does not examine either line again.
			strAnswerLine						= (i < arlAnswer.Count ? arlAnswer[i++] : null) as string;
			if(null == strAnswerLine)
				return 1;

			int			iPosition				= strAnswerLine.IndexOf(EmbeddedResources.ak(12849));
			// Without the marker, the state keeps whatever value it already had.
			if(-1 == iPosition)
				return 1;

			// extract WAN access status
			int			iStatus					= Convert.ToInt32(strAnswerLine.Substring(iPosition+5, 1));

					
			// evaluate Wan Status number
			switch(iStatus)
			{
				// The status is the single character five places after the marker start; a marker
				// at index 10 gives the digit at index 15. Both 0 and 1 mean no access data. A
				// digit with no case, such as 4, leaves m_eInetStatus as it was: UNKNOWN after the
				// reset, unless an earlier line set it. A non-digit makes Convert.ToInt32 throw.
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
			// Both counters drop by one per line read, and checks start only once iNumCharsToRead
			// is below zero. That means the fifth line read is the first one examined, and the
			// loop stops after the eleventh, so at most seven lines are examined. The flag is
			// cleared first so that it is true only if this scan finds the online marker.
			m_bIsWANConnected			= false;
			while(true)
			{
				// Every line read here is consumed from the caller's walk, even lines that are
				// only counted.
				string			strAnswerLine			= (i < arlAnswer.Count ? arlAnswer[i++] : null) as string;

				// The page's end stops the scan.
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
						// The first status marker found sets the state and ends the scan; on each
						// line the markers are tried in the order written.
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
						// The online marker does not end the scan, so a later line that also
						// carries it replaces the address taken here.
						m_bIsWANConnected	= true;
						if(-1 != iPosition)
						{
							// The address is read from the end of the marker up to "\");", or to
							// the end of the line when that closing text is not on this line.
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
			// Always returns 1; the result is left in the fields.
			return 1;
		}
		#region CREATION-DATE: 03.01.04
		/**
		*			Name:	_processWANIPLineInput()
		*
		*			Type:	private helper function
		*
		*			Purpose:	extract IP address of WAN connection
		*
		*/
		#endregion
		private int _processWANIPLineInput(ArrayList arlAnswer, ref int i, string strLine, int iPosition)
		{
			int				iNumLinesToRead				= 0;
			int				iNumCharsToRead				= 0;


			// init values
			// the first 2 lines are skipped, at most 7 lines are read
			iNumLinesToRead				= 6;
			// With 2 and 6, checking starts at the third line after the trigger and the loop ends
			// after the seventh, so at most five lines are examined. The trigger line's own text
			// is never searched.
			iNumCharsToRead				= 2;
			m_bIsWANConnected			= false;
			while(true)
			{
				string			strAnswerLine			= (i < arlAnswer.Count ? arlAnswer[i++] : null) as string;

				// A null entry ends the scan before the counters change.
				if(null == strAnswerLine)
					break;

				--iNumCharsToRead;
				--iNumLinesToRead;


				// check line is outside csript-interpreter region and limits reached
				if((strAnswerLine.Length > 1) && ('/' != strAnswerLine[0]) && ('/' != strAnswerLine[1]) && (0 > iNumCharsToRead))
				{
					// check if connected WAN NAT
					if(-1 != (iPosition = strAnswerLine.IndexOf("Socket=0&amp;InetStat=2&amp;WANACC=-1")))
					{
						// As in _processWANIPLine, the first status marker found sets the state
						// and ends the scan.
						m_eInetStatus		= EINETSTATE.NODSLACCESS;
						break;
					}

					// check if we are conncected via router NAT
					if(-1 != (iPosition = strAnswerLine.IndexOf("InetStat=1")))
					{
						m_eInetStatus		= EINETSTATE.INETOFFLINE;
						break;
					}

					// check if connected
					if(-1 != (iPosition = strAnswerLine.IndexOf("Jonas1Out1Online=1")))
					{
						// The flag is set and the address is read from the end of the marker, but
						// the scan goes on, so a later match overwrites it.
						m_bIsWANConnected	= true;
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

				// line limit reached
				if(0 > iNumLinesToRead)
					break;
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
			// "Servicename: " is 13 characters long, so the character right after the label is
			// read; a label found at index 0 means index 13 is read.
			iPosition			+= "Servicename: ".Length;

			string				strBuffer	= strLine.Substring(iPosition, 1);
			// Only a lowercase "n" sets the flag, and any other character clears it. If the label
			// ends the line, Substring throws.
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
			// Rate labels are searched only once iNumLinesToRead is below zero, which is from the
			// fifth line after the trigger. The scan stops when iNumLinesToRead2 drops below zero,
			// after thirteen counted lines, and value lines are counted too.
			int				iNumLinesToRead				= 4;
			int				iNumLinesToRead2			= 12;


			while(true)
			{
				// A null entry ends the scan.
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
					// The rate value is on the line after the label; that line is consumed and
					// counted.
					if(-1 != iPosition)
					{
						// get next line
						string		strAnswerLine2				= arlAnswer[i++] as string;

						// set counters...
						--iNumLinesToRead;
						--iNumLinesToRead2;


						// parse the line...
						iPosition							= strAnswerLine2.IndexOf("=\"");
						// The value runs from four characters after the start of "=\"" to the next
						// ">". For example, in a="xy1024> the "=\"" is at index 1, reading starts
						// at 5 and gives 1024.
						iPosition							+= 4;
						int			iEndPosition			= strAnswerLine2.IndexOf(">", iPosition);		// end of string not read => pasre error then...
						if(-1 != iEndPosition)
						{
							string		strDummy				= strAnswerLine2.Substring(iPosition, iEndPosition-iPosition);
							// A non-numeric value makes Convert.ToInt32 throw, which ends the
							// whole check in _checkRouter's catch.
							m_lDownstreamBitRate				= Convert.ToInt32(strDummy);
						}

						// Setting the counter back to 5 delays the upstream search: the next five
						// lines are only counted, and the sixth is the first to be searched again.
						iNumLinesToRead						= 5;
						// continue skips the hard-limit test for this pass, so the limit is tested
						// again only on a later line without a rate label.
						continue;
					}


					// check for upstream bit rate
					iPosition					= strAnswerLine.IndexOf("UpstreamBitRate/BitsPerSecond = ");
					if(-1 != iPosition)
					{
						// get next line
						string		strAnswerLine2				= arlAnswer[i++] as string;

						// set counters...
						--iNumLinesToRead;
						--iNumLinesToRead2;


						// parse the line...
						iPosition							= strAnswerLine2.IndexOf("=\"");
						iPosition							+= 4;
						int			iEndPosition			= strAnswerLine2.IndexOf(">", iPosition);		// end of string not read => pasre error then...
						if(-1 != iEndPosition)
						{
							string		strDummy					= strAnswerLine2.Substring(iPosition, iEndPosition-iPosition);
							m_lUpstreamBitRate					= Convert.ToInt32(strDummy);
						}

						// No counter reset here, so the following lines keep being searched until
						// the hard limit is reached.
						continue;
					}
				}

				if(0 > iNumLinesToRead2)
					break;

			}
			// Always returns 1; a rate that is not found keeps its previous value.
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
			// Stops the runtime from finalizing the object after Dispose.
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
