/*
 * Runs router discovery through an ITOTR64Device helper and keeps each router it finds as a
 * RouterInfo in a shared list. FindSSDP or FindSSDPEx picks a device implementation by process
 * bitness, falling back on BadImageFormatException. It then hands the device to
 * IsTR064SSDPGetServiceList or its Ex form, which call Init, search for the router, read SSDP
 * columns and a service list for each server index, and call the device's own Cleanup. Results
 * build up across calls in m_SSDPDataCntList, which GetSSDPDataCntList returns. Break can
 * interrupt a running device, and Dispose calls Break then Cleanup to release the device and
 * dispose the stored entries.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using App.Discovery;

namespace Fendavel.RtrAgent
{
	public sealed class SSDPDiscover : IDisposable
	{
		/// <summary>
		/// Created on the first discovery call and only appended to after that, so repeated
		/// FindSSDP calls add to the same list; until then it is null, and GetSSDPDataCntList
		/// returns null.
		/// </summary>
		private ArrayList m_SSDPDataCntList;
		/// <summary>
		/// Holds the device used by the latest FindSSDP or FindSSDPEx call; each call replaces it,
		/// and Break and Cleanup act on whatever it holds at that moment.
		/// </summary>
		private ITOTR64Device m_ITOTR64Device = null;

		public SSDPDiscover()
		{
			m_SSDPDataCntList = null;
		}


		/// <summary>
		/// Break comes first so a running search is interrupted before Cleanup releases the device
		/// and disposes the entries; both return values are ignored.
		/// </summary>
		private void InternalDispose()
		{
			this.Break();
			this.Cleanup();
		}


		/// <summary>
		/// Returns the live list, not a copy, so callers see later additions, and any change they
		/// make affects this object.
		/// </summary>
		public ArrayList GetSSDPDataCntList()
		{
			return m_SSDPDataCntList;
		}



		public bool Break()
		{

			// Forwards to the device only when one is set; the device's return code is ignored,
			// and the method reports true either way.
			if (null != m_ITOTR64Device)
			{
				m_ITOTR64Device.Break();
			}

			return true;
		}




		public bool Cleanup()
		{

			if (null != m_ITOTR64Device)
			{
				// The field is cleared before the device's Cleanup runs, so a later Break or
				// Cleanup on this object finds no device and doesn't call it again.
				var device = m_ITOTR64Device;
				m_ITOTR64Device = null;

				device.Cleanup();
			}

			// Neither the list nor its entries are removed here, so GetSSDPDataCntList still
			// returns the same list afterwards.
			if (null != m_SSDPDataCntList)
			{
				if (0 < m_SSDPDataCntList.Count)
				{

					// The cast expects every item to be a RouterInfo, which holds for the entries
					// the discovery methods add; an entry is disposed only when it implements
					// IDisposable.
					for (var i = 0; i < m_SSDPDataCntList.Count; i++)
					{

						var theRouterInfo = (RouterInfo)m_SSDPDataCntList[i];
						if (null != theRouterInfo)
						{
							var theDispIF = theRouterInfo as IDisposable;
							if (null != theDispIF)
							{
								theDispIF.Dispose();
							}
						}
					}
				}

				var theDefDispIF = m_SSDPDataCntList as IDisposable;
				if (null != theDefDispIF)
				{
					theDefDispIF.Dispose();
				}
			}

			return true;
		}





		/// <summary>
		/// IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one. A 32-bit process tries
		/// DynamicTotr64Device first and uses NativeTotr64Device only if loading throws
		/// BadImageFormatException; a 64-bit process uses NativeTotr64Device alone. Every exception
		/// is logged and swallowed, so false means either that no entry was added or that the
		/// attempt failed.
		/// </summary>
		public bool FindSSDP(string gatewayIP, int duration, bool traceOn)
		{
			var ret = false;

			if (IntPtr.Size < 8)
			{
				try
				{
					m_ITOTR64Device = new DynamicTotr64Device();
					ret = this.IsTR064SSDPGetServiceList(m_ITOTR64Device, gatewayIP, duration, traceOn);
					if (ret == true)
					{
						Ouput.WriteLine(string.Format("{0}{1}{2}{3}", "Gateway with IP=", gatewayIP, ", Result=", "True"));
					}
					else
					{
						Ouput.WriteLine(string.Format("{0}{1}{2}{3}", "Gateway with IP=", gatewayIP, ", Result=", "False"));
					}
				}
				catch (BadImageFormatException ex)
				{
					Ouput.WriteLine(string.Format("{0}{1}", "Bad Image Format Error: ", ex.Message));

					// The second attempt replaces m_ITOTR64Device and logs only errors, not the
					// True/False result; if it also fails, the method returns false.
					try
					{
						m_ITOTR64Device = new NativeTotr64Device();
						ret = this.IsTR064SSDPGetServiceList(m_ITOTR64Device, gatewayIP, duration, traceOn);
					}
					catch (BadImageFormatException ex1)
					{
						Ouput.WriteLine(string.Format("{0}{1}", "Bad Image Format Error: ", ex1.Message));
					}
					catch (Exception ex1)
					{
						Ouput.WriteLine(string.Format("{0}{1}{2}{3}", "Gateway with IP=", gatewayIP, " found Error=", ex1.Message));
					}
				}
				catch (Exception ex)
				{
					Ouput.WriteLine(string.Format("{0}{1}{2}{3}", "Gateway with IP=", gatewayIP, " found Error=", ex.Message));
				}
			}
			else
			{
				try
				{
					m_ITOTR64Device = new NativeTotr64Device();
					ret = this.IsTR064SSDPGetServiceList(m_ITOTR64Device, gatewayIP, duration, traceOn);
					if (ret == true)
					{
						Ouput.WriteLine(string.Format("{0}{1}{2}{3}", "Gateway with IP=", gatewayIP, ", Result=", "True"));
					}
					else
					{
						Ouput.WriteLine(string.Format("{0}{1}{2}{3}", "Gateway with IP=", gatewayIP, ", Result=", "False"));
					}
				}
				catch (BadImageFormatException ex)
				{
					Ouput.WriteLine(string.Format("{0}{1}", "Bad Image Format Error: ", ex.Message));
				}
				catch (Exception ex)
				{
					Ouput.WriteLine(string.Format("{0}{1}{2}{3}", "Gateway with IP=", gatewayIP, " found Error=", ex.Message));
				}
			}

			return ret;
		}



		/// <summary>
		/// Uses the same selection and fallback as FindSSDP, but passes the local adapter address
		/// on, so the search calls FindRouterExEx with both the gateway and the adapter IP.
		/// </summary>
		public bool FindSSDPEx(string gatewayIP, string strAdapterIP, int duration, bool traceOn)
		{
			var ret = false;

			if (IntPtr.Size < 8)
			{
				try
				{
					m_ITOTR64Device = new DynamicTotr64Device();
					ret = this.IsTR064SSDPGetServiceListEx(m_ITOTR64Device, gatewayIP, strAdapterIP, duration, traceOn);
					if (ret == true)
					{
						Ouput.WriteLine(string.Format("{0}{1}{2}{3}", "Gateway with IP=", gatewayIP, ", Result=", "True"));
					}
					else
					{
						Ouput.WriteLine(string.Format("{0}{1}{2}{3}", "Gateway with IP=", gatewayIP, ", Result=", "False"));
					}
				}
				catch (BadImageFormatException ex)
				{
					Ouput.WriteLine(string.Format("{0}{1}", "Bad Image Format Error: ", ex.Message));

					try
					{
						m_ITOTR64Device = new NativeTotr64Device();
						ret = this.IsTR064SSDPGetServiceListEx(m_ITOTR64Device, gatewayIP, strAdapterIP, duration, traceOn);
					}
					catch (BadImageFormatException ex1)
					{
						Ouput.WriteLine(string.Format("{0}{1}", "Bad Image Format Error: ", ex1.Message));
					}
					catch (Exception ex1)
					{
						Ouput.WriteLine(string.Format("{0}{1}{2}{3}", "Gateway with IP=", gatewayIP, " found Error=", ex1.Message));
					}
				}
				catch (Exception ex)
				{
					Ouput.WriteLine(string.Format("{0}{1}{2}{3}", "Gateway with IP=", gatewayIP, " found Error=", ex.Message));
				}
			}
			else
			{
				try
				{
					m_ITOTR64Device = new NativeTotr64Device();
					ret = this.IsTR064SSDPGetServiceListEx(m_ITOTR64Device, gatewayIP, strAdapterIP, duration, traceOn);
					if (ret == true)
					{
						Ouput.WriteLine(string.Format("{0}{1}{2}{3}", "Gateway with IP=", gatewayIP, ", Result=", "True"));
					}
					else
					{
						Ouput.WriteLine(string.Format("{0}{1}{2}{3}", "Gateway with IP=", gatewayIP, ", Result=", "False"));
					}
				}
				catch (BadImageFormatException ex)
				{
					Ouput.WriteLine(string.Format("{0}{1}", "Bad Image Format Error: ", ex.Message));
				}
				catch (Exception ex)
				{
					Ouput.WriteLine(string.Format("{0}{1}{2}{3}", "Gateway with IP=", gatewayIP, " found Error=", ex.Message));
				}
			}

			return ret;
		}




		/// <summary>
		/// Returns true only if this call added at least one RouterInfo; entries from earlier calls
		/// don't count. Init must succeed before the search, and GetSSDPData and GetServiceList run
		/// only after a successful search. The device's Cleanup is called on the Init-failure,
		/// not-found, error and success paths, but not when an exception escapes.
		/// </summary>
		public bool IsTR064SSDPGetServiceList(ITOTR64Device pITOTR64Device, string gatewayIP, int duration, bool traceOn)
		{
			// Cleared for each server, so a server whose column 5 gives no text is stored with a
			// null location.
			string strLocationEntry = null;
			bool fDiscoverFound = false;

			if (m_SSDPDataCntList == null)
			{
				m_SSDPDataCntList = new ArrayList();
			}

			var iInit = pITOTR64Device.Init(traceOn);
			if (iInit == pITOTR64Device.ERROR_SUCCESS())
			{

				Ouput.WriteLine(string.Format("{0}{1}{2}{3}", "\n****Test 2 - Find Router (0xBox)[TOTOTR64Device.dll]****IP-Address=", gatewayIP, " duration=", duration));
				var iFind = pITOTR64Device.FindRouterEx(gatewayIP, duration);

				// Not-found is handled apart from other failures: the device is cleaned up without
				// logging, and the method returns false.
				if (iFind == pITOTR64Device.ERROR_FILE_NOT_FOUND())
				{
					// No device of that kind found
					//   
					//  Cleanup maybe neccessary
					//
					pITOTR64Device.Cleanup();
				}
				else
				{
					if (iFind == pITOTR64Device.ERROR_SUCCESS())
					{
						// At most server indexes 0 to 9 are queried, and the loop ends early when
						// GetServiceList reports ERROR_INVALID_INDEX. Example: if the helper holds
						// two servers, indexes 0 and 1 can add entries and index 2 ends the loop.
						for (var iServer = 0; iServer < 10; iServer++)
						{
							strLocationEntry = null;
							// iSize is set once per server, not once per column, so each
							// GetSSDPData call receives as input the length that the previous
							// column returned.
							var iSize = 300;
							var ptr = IntPtr.Zero;

							// Columns 1 to 5 are read in turn, but only column 5, the location, is
							// kept. ERROR_INVALID_INDEX stops only this column loop, so
							// GetServiceList is still called for the same server index.
							for (var iCol = 1; iCol < 6; iCol++)
							{
								string strLocation = null;

								try
								{

									var iReturn = pITOTR64Device.GetSSDPData(iServer, iCol, ref ptr, ref iSize);
									if (iReturn == pITOTR64Device.ERROR_INVALID_INDEX())
									{
										break;
									}

									if (IntPtr.Zero != ptr)
									{
										if (0 < iSize)
										{

											// Copies exactly iSize ANSI characters, so the length
											// comes from the helper rather than from a terminator.
											strLocation = Marshal.PtrToStringAnsi(ptr, iSize);
											if (iCol == 5)  // location entry
											{
												strLocationEntry = strLocation;
												Ouput.WriteLine(string.Format("{0}{1}{2}", "Location Entry", " : ", strLocation + "\n"));
											}
										}
									}
								}
								finally
								{
									// The buffer is freed even if the string conversion throws,
									// and resetting ptr to zero keeps the next column's call from
									// receiving a freed pointer.
									if (IntPtr.Zero != ptr)
									{
										Marshal.FreeHGlobal(ptr); // release buffer which was allocated in SSDPDiscoverDll
										ptr = IntPtr.Zero;
									}
								}
							}

							var ptrServiceList = IntPtr.Zero;
							var serviceListLen = 0;

							var ptrIPwPort = IntPtr.Zero;
							var ipwPortLen = 0;

							var strIPwPort = "";

							try
							{

								ptrServiceList = IntPtr.Zero;
								ptrIPwPort = IntPtr.Zero;

								// The buffer returned through ptrServiceList is read as the service
								// list, and the one returned through ptrIPwPort as the server's IP
								// address with port; each length is the character count to copy.
								var iReturn = pITOTR64Device.GetServiceList(iServer, ref ptrServiceList, ref serviceListLen, ref ptrIPwPort, ref ipwPortLen);
								if (iReturn == pITOTR64Device.ERROR_SUCCESS())
								{
									// A zero address length leaves strIPwPort empty, and the
									// entry is still stored if a service list exists.
									if (0 != ipwPortLen)
									{
										strIPwPort = Marshal.PtrToStringAnsi(ptrIPwPort, ipwPortLen);
										Ouput.WriteLine(string.Format("{0}{1}{2}{3}", "\t", "3. Device description entry", ": ", strIPwPort));
									}

									// A RouterInfo is added only when the service list is
									// non-empty; a server without one is logged and skipped.
									if (0 == serviceListLen)
									{
										Ouput.WriteLine("no Service list returned at SSDPDataCol");
									}
									else
									{
										//  Save SSDP 
										//
										var strServices = Marshal.PtrToStringAnsi(ptrServiceList, serviceListLen);
										RouterInfo theSSDPEntry = new RouterInfo(strServices, strIPwPort, strLocationEntry);
										m_SSDPDataCntList.Add(theSSDPEntry);
										fDiscoverFound = true;


									}
								}
								else
								{
									// Only ERROR_INVALID_INDEX ends the server loop; any other
									// code is logged, and the next index is tried.
									if (iReturn == pITOTR64Device.ERROR_INVALID_INDEX())
									{
										Ouput.WriteLine("Invalid index at SSDPDataCol :No more Servers.");
										break;  // no further data available
									}
									else
									{
										Ouput.WriteLine(string.Format("{0}{1}", "pITOTR64Device.ERROR_INVALID_INDEX() at SSDPDataCol iFind=", iReturn));
									}
								}
							}
							finally
							{
								// Both buffers are freed in finally, so they are released on every
								// path, including the break above.
								if (IntPtr.Zero != ptrIPwPort)
								{
									Marshal.FreeHGlobal(ptrIPwPort); // release buffer which was allocated in SSDPDiscoverDll
									ptrIPwPort = IntPtr.Zero;
								}
								if (IntPtr.Zero != ptrServiceList)
								{
									Marshal.FreeHGlobal(ptrServiceList); // release buffer which was allocated in SSDPDiscoverDll
									ptrServiceList = IntPtr.Zero;
								}
							}
						}

						// Cleanup runs after the server loop whether or not entries were added; a
						// failing code is only logged and doesn't change the result.
						var iCleanup = pITOTR64Device.Cleanup();
						if (iCleanup != pITOTR64Device.ERROR_SUCCESS())
						{
							Ouput.WriteLine(string.Format("{0}{1}", "pTOTR64Device -> CleanUp error ret=", iCleanup));
						}
					}
					else
					{
						Ouput.WriteLine(string.Format("{0}{1}", "FindRouter error with return code =", iFind));
						var iCleanup = pITOTR64Device.Cleanup();
						if (iCleanup != pITOTR64Device.ERROR_SUCCESS())
						{
							Ouput.WriteLine(string.Format("{0}{1}", "pTOTR64Device -> CleanUp error ret=", iCleanup));
						}
					}
				}
			}
			else
			{
				Ouput.WriteLine(string.Format("{0}{1}", "pTOTR64Device -> Init error ret=", iInit));
				var iCleanup = pITOTR64Device.Cleanup();
				if (iCleanup != pITOTR64Device.ERROR_SUCCESS())
				{
					Ouput.WriteLine(string.Format("{0}{1}", "pTOTR64Device -> CleanUp error ret=", iCleanup));
				}
			}

			return fDiscoverFound;
		}



		/// <summary>
		/// Follows the same flow as IsTR064SSDPGetServiceList, except that the router search uses
		/// FindRouterExEx with the local adapter address as well as the gateway; the per-server and
		/// per-column rules are the same.
		/// </summary>
		public bool IsTR064SSDPGetServiceListEx(ITOTR64Device pITOTR64Device, string gatewayIP, string strAdapterIP, int duration, bool traceOn)
		{
			// As in the non-Ex method, this value is cleared for each server, so a server without
			// a column 5 is stored with a null location.
			string strLocationEntry = null;
			bool fDiscoverFound = false;

			if (m_SSDPDataCntList == null)
			{
				m_SSDPDataCntList = new ArrayList();
			}

			var iInit = pITOTR64Device.Init(traceOn);
			if (iInit == pITOTR64Device.ERROR_SUCCESS())
			{

				Ouput.WriteLine(string.Format("{0}{1}{2}{3}{4}{5}", "\n****Test 2 - Find Router (0xBox)[TOTOTR64Device.dll]****IP-Address=", gatewayIP
																		  , " and local Adapter-IP=", strAdapterIP, " and duration=", duration));

				var iFind = pITOTR64Device.FindRouterExEx(gatewayIP, strAdapterIP, duration);

				if (iFind == pITOTR64Device.ERROR_FILE_NOT_FOUND())
				{
					// No device of that kind found
					//   
					//  Cleanup maybe neccessary
					//
					pITOTR64Device.Cleanup();
				}
				else
				{
					if (iFind == pITOTR64Device.ERROR_SUCCESS())
					{
						for (var iServer = 0; iServer < 10; iServer++)
						{
							strLocationEntry = null;
							// As before, iSize carries over between the columns of one server, and
							// only column 5 is kept.
							var iSize = 300;
							var ptr = IntPtr.Zero;

							for (var iCol = 1; iCol < 6; iCol++)
							{
								string strLocation = null;

								try
								{


									var iReturn = pITOTR64Device.GetSSDPData(iServer, iCol, ref ptr, ref iSize);
									if (iReturn == pITOTR64Device.ERROR_INVALID_INDEX())
									{
										break;
									}

									if (IntPtr.Zero != ptr)
									{
										if (0 < iSize)
										{

											strLocation = Marshal.PtrToStringAnsi(ptr, iSize);
											if (iCol == 5)  // location entry
											{
												strLocationEntry = strLocation;
												Ouput.WriteLine(string.Format("{0}{1}{2}", "Location Entry", " : ", strLocation + "\n"));
											}
										}
									}
								}
								finally
								{
									if (IntPtr.Zero != ptr)
									{
										Marshal.FreeHGlobal(ptr); // release buffer which was allocated in SSDPDiscoverDll
										ptr = IntPtr.Zero;
									}
								}
							}

							var ptrServiceList = IntPtr.Zero;
							var serviceListLen = 0;

							var ptrIPwPort = IntPtr.Zero;
							var ipwPortLen = 0;

							var strIPwPort = "";

							try
							{

								ptrServiceList = IntPtr.Zero;
								ptrIPwPort = IntPtr.Zero;

								var iReturn = pITOTR64Device.GetServiceList(iServer, ref ptrServiceList, ref serviceListLen, ref ptrIPwPort, ref ipwPortLen);
								if (iReturn == pITOTR64Device.ERROR_SUCCESS())
								{
									if (0 != ipwPortLen)
									{
										strIPwPort = Marshal.PtrToStringAnsi(ptrIPwPort, ipwPortLen);
										Ouput.WriteLine(string.Format("{0}{1}{2}{3}", "\t", "3. Device description entry", ": ", strIPwPort));
									}

									if (0 == serviceListLen)
									{
										Ouput.WriteLine("no Service list returned at SSDPDataCol");
									}
									else
									{
										//  Save SSDP 
										//
										var strServices = Marshal.PtrToStringAnsi(ptrServiceList, serviceListLen);
										RouterInfo theSSDPEntry = new RouterInfo(strServices, strIPwPort, strLocationEntry);
										m_SSDPDataCntList.Add(theSSDPEntry);
										fDiscoverFound = true;
									}
								}
								else
								{
									if (iReturn == pITOTR64Device.ERROR_INVALID_INDEX())
									{
										Ouput.WriteLine("Invalid index at SSDPDataCol :No more Servers.");
										break;  // no further data available
									}
									else
									{
										Ouput.WriteLine(string.Format("{0}{1}", "pITOTR64Device.ERROR_INVALID_INDEX() at SSDPDataCol iFind=", iReturn));
									}
								}
							}
							finally
							{
								if (IntPtr.Zero != ptrIPwPort)
								{
									Marshal.FreeHGlobal(ptrIPwPort); // release buffer which was allocated in SSDPDiscoverDll
									ptrIPwPort = IntPtr.Zero;
								}
								if (IntPtr.Zero != ptrServiceList)
								{
									Marshal.FreeHGlobal(ptrServiceList); // release buffer which was allocated in SSDPDiscoverDll
									ptrServiceList = IntPtr.Zero;
								}
							}
						}

						var iCleanup = pITOTR64Device.Cleanup();
						if (iCleanup != pITOTR64Device.ERROR_SUCCESS())
						{
							Ouput.WriteLine(string.Format("{0}{1}", "pTOTR64Device -> CleanUp error ret=", iCleanup));
						}
					}
					else
					{
						Ouput.WriteLine(string.Format("{0}{1}", "FindRouter error with return code =", iFind));
						var iCleanup = pITOTR64Device.Cleanup();
						if (iCleanup != pITOTR64Device.ERROR_SUCCESS())
						{
							Ouput.WriteLine(string.Format("{0}{1}", "pTOTR64Device -> CleanUp error ret=", iCleanup));
						}
					}
				}
			}
			else
			{
				Ouput.WriteLine(string.Format("{0}{1}", "pTOTR64Device -> Init error ret=", iInit));
				var iCleanup = pITOTR64Device.Cleanup();
				if (iCleanup != pITOTR64Device.ERROR_SUCCESS())
				{
					Ouput.WriteLine(string.Format("{0}{1}", "pTOTR64Device -> CleanUp error ret=", iCleanup));
				}
			}

			return fDiscoverFound;
		}


		/// <summary>
		/// Only the disposing path releases the device and the entries; Dispose() always passes
		/// true.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				InternalDispose();
			}
		}


		/// <summary>
		/// Calls Break then Cleanup through InternalDispose, then suppresses finalization for this
		/// object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
