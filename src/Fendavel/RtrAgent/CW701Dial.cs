/*
 * Reads a router's web status pages line by line and turns marker text found in them into state on
 * the CSpeedPortDial base: provider type, firmware, internet state, WAN link and address, and line
 * bit rates. InitialCheck and OnlineCheck both go through CheckRouter, which loads each page
 * through the WebUIHost into a list and scans it. On a match, a Read helper gets the list and the
 * shared index by reference and may consume the following lines. Any parsing failure falls into
 * CheckRouter's single catch.
 */
namespace Fendavel.RtrAgent
{
	using System;
	using System.Collections;
	using System.IO;
	using App.Discovery;

	public sealed class CW701Dial : CSpeedPortDial , IDisposable
	{
		/// <summary>
		/// Starts neutral, so a check that finds no markers reports not T-Online, not connected and
		/// UNKNOWN.
		/// </summary>
		public CW701Dial(WebUIHost host) : base(host)
		{
			m_bIsTOnlineProvider	= false;
			m_bIsWANConnected		= false;
			m_eInetStatus			= EINETSTATE.UNKNOWN;
		}
		private void ReleaseResources()
		{}
		/// <summary>
		/// Also reads the provider page and the firmware lines, and may return 304 from that page
		/// before the status page is fetched.
		/// </summary>
		public override int InitialCheck(string strRouterAddr)
		{
			return CheckRouter(strRouterAddr, true);
		}
		/// <summary>
		/// Reads only the status page, so provider type and firmware keep whatever an earlier
		/// InitialCheck set.
		/// </summary>
		public override int OnlineCheck(string strRouterAddr)
		{
			return CheckRouter(strRouterAddr, false);
		}
		/// <summary>
		/// Returns 0 after both pages are scanned, 304 from the early provider-page exit, or
		/// errorHandler's value for any exception; the helpers' own return values are ignored.
		/// </summary>
		private int CheckRouter(string strRouterAddr, bool bInitialCheck)
		{
			string		strLine;
			int			iPos;
			ArrayList	a_strLines;
			string		strPageUrl;
			TextReader	textReader;
			
			object[]	_oParams = new object[0];
			Ouput.WriteLine(String.Format(EmbeddedResources.ak(12024), _oParams));

			try
			{
				if(bInitialCheck)
				{
					//Seite holen
					strPageUrl = String.Concat(strRouterAddr, EmbeddedResources.ak(12047));
					textReader	= m_WebUIHost.getWebPage(strPageUrl);
					a_strLines = new ArrayList(100);
					while((strLine = textReader.ReadLine()) != null)
					{
						a_strLines.Add(strLine);
					}

					//Seite analysieren
					for(int i = 0; i < a_strLines.Count; i++)
					{
						strLine = (a_strLines[i] as string);
						if(strLine == null)
						{
							break;
						}
						// A line is tested only if it has at least two characters and neither of
						// the first two is a slash, so a line starting with // is never matched.
						if(strLine.Length >= 2 && strLine[0] != '/')
						{
							if(strLine[1] != '/')
							{
								//Zeile aus der Provider-Typ extrahiert wird:
								iPos = strLine.IndexOf(EmbeddedResources.ak(12128));
								if(-1 != iPos)
								{
									ReadProviderType(strLine, iPos);
									continue;
								}
								iPos = strLine.IndexOf(EmbeddedResources.ak(12159));
								// The first marker must appear without the second. The method then
								// returns 304 at once, skipping the status page and the closing
								// log line.
								if(-1 != iPos && strLine.IndexOf(EmbeddedResources.ak(6850)) == -1)
								{
									return 304;
								}
							}
						}
					}
				}

				strPageUrl = String.Concat(strRouterAddr, EmbeddedResources.ak(12190));
				textReader	= m_WebUIHost.getWebPage(strPageUrl);
				a_strLines = new ArrayList(100);
				while((strLine = textReader.ReadLine()) != null)
				{
					a_strLines.Add(strLine);
				}

				// Reset before every scan so that a state from an earlier call is not reported
				// when no status marker is found this time.
				m_eInetStatus = EINETSTATE.UNKNOWN;
				// The index is advanced inside the loop, so each helper starts at the line after
				// the match, and lines a helper consumes are not scanned again here.
				for(int i = 0; i < a_strLines.Count; )
				{
					strLine = (a_strLines[i++] as string);
					if(strLine == null)
					{
						break;
					}
					if(strLine.Length >= 2 && strLine[0] != '/')
					{
						if(strLine[1] == '/')
						{
							continue;
						}
						if(bInitialCheck)
						{
							iPos = strLine.IndexOf(EmbeddedResources.ak(12279));
							if(-1 != iPos )
							{
								ReadFirmwareVersion(a_strLines, ref i, strLine);
								continue;
							}
						}
						iPos = strLine.IndexOf(EmbeddedResources.ak(12314));
						if(-1 != iPos )
						{
							ReadConnectionStatus(a_strLines, ref i, strLine);
							continue;
						}
						iPos = strLine.IndexOf(EmbeddedResources.ak(12367));
						if(-1 != iPos )
						{
							ReadLinkStatus(a_strLines, ref i, strLine);
							continue;
						}
						iPos = strLine.IndexOf(EmbeddedResources.ak(12400));
						if(-1 != iPos )
						{
							ReadLinkStatus(a_strLines, ref i, strLine);
							continue;
						}
						iPos = strLine.IndexOf(EmbeddedResources.ak(12435));
						if(-1 != iPos)
						{
							ReadWanStatus(a_strLines, ref i, strLine, iPos);
							continue;
						}
						iPos = strLine.IndexOf(EmbeddedResources.ak(12498));
						if(-1 != iPos)
						{
							ReadBitRates(a_strLines, ref i, strLine, iPos);
							continue;
						}
					}
				}
			}
			catch(Exception e)
			{
				// Also receives the RouterTR64CapableException from the firmware check and any
				// format or index error from the helpers.
				return errorHandler(e);
			}
			object[] oParams = new object[0];
			Ouput.WriteLine(String.Format(EmbeddedResources.ak(12525), oParams));
			return 0;
		}
		/// <summary>
		/// Two independent patterns. The first takes the firmware from the next line and consumes
		/// it. The second steps i over one more line and reads the line there without consuming it,
		/// so the outer loop scans that line again; a match there overwrites the first value.
		/// </summary>
		private int ReadFirmwareVersion(ArrayList a_strLines, ref int i, string strLine)
		{
			int	iPos1 = strLine.IndexOf(EmbeddedResources.ak(12548));
			if(-1 != iPos1)
			{
				string strNext = (i < a_strLines.Count ? a_strLines[i++] : null) as string;
				if(strNext != null)
				{
					iPos1 = strNext.IndexOf(EmbeddedResources.ak(12593));
					if(-1 != iPos1)
					{
						iPos1 += 4;
						int	iPos2 = strNext.IndexOf(EmbeddedResources.ak(12602), iPos1);
						if(-1 != iPos2)
						{
							m_strFirmware = strNext.Substring(iPos1, iPos2 - iPos1);
						}
					}
				}
			}
			iPos1 = strLine.IndexOf(EmbeddedResources.ak(12613), 0);
			if(-1 != iPos1)
			{
				i++;
				string strVersion = (i < a_strLines.Count ? a_strLines[i] : null) as string;
				if(strVersion != null)
				{
					iPos1 = strVersion.IndexOf(EmbeddedResources.ak(12660));
					if(-1 != iPos1)
					{
						iPos1 += 19;
						int	iPos2 = strVersion.IndexOf(EmbeddedResources.ak(12699), iPos1);
						if(-1 != iPos2)
						{
							m_strFirmware = strVersion.Substring(iPos1, iPos2 - iPos1);
							iPos1 = m_strFirmware.IndexOf(EmbeddedResources.ak(12712));
							if(-1 != iPos1)
							{
								m_strFirmware = m_strFirmware.Substring(0, iPos1);
								// After cutting at ak(12712) and removing every ak(12729), the
								// text must be all digits, otherwise ToInt64 throws and the check
								// ends in the catch.
								long lVersion = System.Convert.ToInt64(m_strFirmware.Replace(EmbeddedResources.ak(12729), ""));
								// For example, 330443 passes and 330444 aborts the check;
								// m_strFirmware already holds the trimmed text when this throws.
								if(lVersion >= 330444L)
								{
									throw new RouterTR64CapableException(EmbeddedResources.ak(12732));
								}
							}
						}
					}
				}
			}
			return 1;
		}
		/// <summary>
		/// Skips the line after the match, then reads the next one, where the single character five
		/// places past the marker's start picks the state. For example, '3' gives INETOFFLINE, '0'
		/// and '1' both give NOACCESSDATA, and any other digit except 2 and 5 leaves the state
		/// unchanged.
		/// </summary>
		private int ReadConnectionStatus(ArrayList a_strLines, ref int i, string strLine)
		{
			strLine = (i < a_strLines.Count ? a_strLines[i++] : null) as string;
			if(strLine != null)
			{
				strLine = (i < a_strLines.Count ? a_strLines[i++] : null) as string;
				if(strLine != null)
				{
					int	iPos1 = strLine.IndexOf(EmbeddedResources.ak(12849));
					if(-1 != iPos1)
					{
						iPos1 += 5;
						switch(System.Convert.ToInt32(strLine.Substring(iPos1, 1)))
						{
							case 0:
								m_eInetStatus = EINETSTATE.NOACCESSDATA;
								break;
							case 1:
								m_eInetStatus = EINETSTATE.NOACCESSDATA;
								break;
							case 2:
								m_eInetStatus = EINETSTATE.NODSLACCESS;
								break;
							case 3:
								m_eInetStatus = EINETSTATE.INETOFFLINE;
								break;
							case 5:
								m_eInetStatus = EINETSTATE.INETCONNECTED;
								break;
						}
					}
				}
			}
			return 1;
		}
		/// <summary>
		/// Reads at most eleven lines past the match: the first four are only counted, and lines
		/// five to eleven are tested. The first failure marker ends the search with its state. The
		/// connected marker does not stop the loop, so a later line can overwrite the address.
		/// </summary>
		private int ReadLinkStatus(ArrayList a_strLines, ref int i, string strLine)
		{
			int	iCount = 4,
				iAll = 10,
				iPos1;
			m_bIsWANConnected = false;
			while(true)
			{
				// Every stored line is a non-null string, so only the list's end, read as null,
				// stops the loop here.
				strLine = (i < a_strLines.Count ? a_strLines[i++] : null) as string;
				if(strLine == null)
				{
					break;
				}
				iCount--;
				iAll--;
				if(strLine.Length >= 2 && strLine[0] != '/')
				{
					if(strLine[1] != '/' && 0 > iCount)
					{
						iPos1 = strLine.IndexOf(EmbeddedResources.ak(12860));
						if(-1 != iPos1)
						{
							m_eInetStatus = EINETSTATE.NODSLACCESS;
							break;
						}
						iPos1 = strLine.IndexOf(EmbeddedResources.ak(12887));
						if(-1 != iPos1)
						{
							m_eInetStatus = EINETSTATE.NODSLACCESS;
							break;
						}
						iPos1 = strLine.IndexOf(EmbeddedResources.ak(12924));
						if(-1 != iPos1)
						{
							m_eInetStatus = EINETSTATE.INETOFFLINE;
							break;
						}
						iPos1 = strLine.IndexOf(EmbeddedResources.ak(12963), 0);
						if(-1 != iPos1)
						{
							m_eInetStatus = EINETSTATE.NOACCESSDATA;
							break;
						}
						iPos1 = strLine.IndexOf(EmbeddedResources.ak(13000));
						if(-1 != iPos1)
						{
							m_bIsWANConnected = true;
							if(-1 != iPos1)
							{
								// The address runs from seven characters after the connected
								// marker's start up to the next ak(12602), or to the end of the
								// line if there is none.
								iPos1 = iPos1 + 7;
								int iPos2 = strLine.IndexOf(EmbeddedResources.ak(12602), iPos1);
								if(-1 != iPos2)
								{
									m_strWANIpAddr = strLine.Substring(iPos1, iPos2 - iPos1);
								}
								else
								{
									m_strWANIpAddr = strLine.Substring(iPos1);
								}
							}
						}
					}
				}
				if(0 > iAll)
				{
					break;
				}
			}
			return 1;
		}
		/// <summary>
		/// Works on one line only. The text between ak(12593) plus four characters and the next
		/// ak(12602), both searched after the marker, is tested for the connected marker, and the
		/// address is taken as in ReadLinkStatus. If either bound is missing, nothing changes.
		/// </summary>
		private int ReadWanStatus(ArrayList a_strLines, ref int i, string strLine, int iMarkerPos)
		{
			iMarkerPos += EmbeddedResources.ak(12435).Length;

			int   iPos1,
				  iPos2;
			string strWAN = "";
			iPos1 = strLine.IndexOf(EmbeddedResources.ak(12593), iMarkerPos);
			if(-1 == iPos1)
			{
				return 1;
			}
			iPos1 += 4;
			iPos2 = strLine.IndexOf(EmbeddedResources.ak(12602), iPos1);
			if(-1 == iPos2)
			{
				return 1;
			}
			strWAN = strLine.Substring(iPos1, iPos2 - iPos1);

			m_bIsWANConnected = false;
			iPos1 = strWAN.IndexOf(EmbeddedResources.ak(13000));
			if(-1 != iPos1)
			{
				m_bIsWANConnected = true;
			}

			if(m_bIsWANConnected)
			{
				if(-1 != iPos1)
				{
					iPos1 = iPos1 + 7;
					iPos2 = strWAN.IndexOf(EmbeddedResources.ak(12602), iPos1);
					if(-1 != iPos2)
					{
						m_strWANIpAddr = strWAN.Substring(iPos1, iPos2 - iPos1);
					}
					else
					{
						m_strWANIpAddr = strWAN.Substring(iPos1);
					}
				}
			}
			else
			{
				// All three tests run without stopping, so the last match wins: INETOFFLINE
				// overrides NODSLACCESS. With no match the state stays as it was.
				iPos1 = strWAN.IndexOf(EmbeddedResources.ak(12860));
				if(-1 != iPos1)
				{
						m_eInetStatus = EINETSTATE.NODSLACCESS;
				}
				iPos1 = strWAN.IndexOf(EmbeddedResources.ak(12887));
				if(-1 != iPos1)
				{
					m_eInetStatus = EINETSTATE.NODSLACCESS;
				}
				iPos1 = strWAN.IndexOf(EmbeddedResources.ak(12924));
				if(-1 != iPos1)
				{
					m_eInetStatus = EINETSTATE.INETOFFLINE;
				}
			}
			return 1;
		}
		/// <summary>
		/// Compares the single character right after the marker with ak(13013) to set or clear the
		/// T-Online flag. A marker at the very end of the line makes Substring throw, which ends
		/// the check in the catch.
		/// </summary>
		private int ReadProviderType(string strLine, int iPos1)
		{
			iPos1 += EmbeddedResources.ak(12128).Length;
			string strProviderNr = strLine.Substring(iPos1, 1);
			if(strProviderNr.Equals(EmbeddedResources.ak(13013)))
			{
				m_bIsTOnlineProvider	= true;
			}
			else
			{
				m_bIsTOnlineProvider	= false;
			}
			return 1;
		}
		/// <summary>
		/// When nothing matches it reads thirteen lines: one to four are only counted, and five to
		/// thirteen are tested. A rate's value is on the line after its marker, which is consumed.
		/// The continue then skips the window check, so matches can stretch the search.
		/// </summary>
		private int ReadBitRates(ArrayList a_strLines, ref int i, string strLine, int iPos1)
		{
			int		iCount = 4,
				iAll = 12;
			while(true)
			{
				strLine = (i < a_strLines.Count ? a_strLines[i++] : null) as string;
				if(strLine == null)
				{
					break;
				}
				iCount--;
				iAll--;
				if(strLine.Length > 1)
				{
					if(strLine[0] != '/')
					{
						if(strLine[1] != '/')
						{
							if(0 > iCount)
							{
								iPos1 = strLine.IndexOf(EmbeddedResources.ak(13016));
								if(-1 != iPos1)
								{
									strLine = a_strLines[i++] as string;
									iCount--;
									iAll--;
									iPos1 = strLine.IndexOf(EmbeddedResources.ak(12593));
									iPos1 += 4;
									int iPos2 = strLine.IndexOf(EmbeddedResources.ak(13047), iPos1);
									if(-1 != iPos2)
									{
										string strBitRate = strLine.Substring(iPos1, iPos2 - iPos1);
										// The text between ak(12593) plus four characters and
										// ak(13047) must be a whole number, otherwise ToInt32
										// throws into the catch.
										m_lDownstreamBitRate = System.Convert.ToInt32(strBitRate);
									}
									// Restarting the counter at five steps over the next five
									// lines, so the sixth is the first one tested again.
									iCount		= 5;
									continue;
								}
								iPos1 = strLine.IndexOf(EmbeddedResources.ak(13062));
								if(-1 != iPos1)
								{
									strLine = a_strLines[i++] as string;
									iCount--;
									iAll--;
									iPos1 = strLine.IndexOf(EmbeddedResources.ak(12593));
									iPos1 += 4;
									int iPos2 = strLine.IndexOf(EmbeddedResources.ak(13047), iPos1);
									if(-1 != iPos2)
									{
										string strBitRate = strLine.Substring(iPos1, iPos2 - iPos1);
										m_lUpstreamBitRate = System.Convert.ToInt32(strBitRate);
									}
									// The counter is not reset here, so testing resumes on the
									// very next line.
									continue;
								}
							}
						}
					}
				}
				if(0 > iAll)
				{
					break;
				}
			}
			return 1;
		}
		protected void Dispose(bool bDisposing)
		{
			if(bDisposing)
			{
				ReleaseResources();
			}
		}
		public void Dispose()
		{
			//Call the protected dispose
			Dispose(true);

			//Take us out of the finalization queue
			System.GC.SuppressFinalize(this);
		}
	}
}
