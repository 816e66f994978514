/*
 * Holds small helper types for router discovery: a worker record, two identical tables of status
 * codes, a found server's service list, address and location, and two ITOTR64Device adapters. Each
 * adapter keeps the handle that Init writes and passes it to every later call into NativeMethods.
 * DynamicTotr64Device uses the entry points ending in 2, and NativeTotr64Device uses the others.
 */
using System;
using System.Threading;

namespace App.Discovery
{
	/// <summary>
	/// Context is set here and DoneEvent by SetDoneEvent; Dial stays null.
	/// </summary>
	internal sealed class DialWorker
	{
		protected Fendavel.RtrAgent.CSpeedPortDial Dial;
		protected ManualResetEvent DoneEvent;
		protected DeviceDiscovery Context;

		public DialWorker(DeviceDiscovery param)
		{
			Context = param;
		}
		public void SetDoneEvent(ManualResetEvent doneEvent)
		{
			DoneEvent = doneEvent;
		}
	}
	internal sealed class ErrorCodes
	{
		public static int Success;
		public static int FileNotFound;
		public static int InvalidIndex;

		public ErrorCodes()
		{
		}
		/// <summary>
		/// Sets the same three values that ErrorCodeTable and the ERROR_ methods of both device
		/// classes return.
		/// </summary>
		static ErrorCodes()
		{
			InvalidIndex = 1413;
			FileNotFound = 2;
			Success = 0;
		}
	}
	internal sealed class ErrorCodeTable
	{
		public static int Success;
		public static int FileNotFound;
		public static int InvalidIndex;

		public ErrorCodeTable()
		{
		}
		static ErrorCodeTable()
		{
			InvalidIndex = 1413;
			FileNotFound = 2;
			Success = 0;
		}
	}
	/// <summary>
	/// Holds what GetServiceList and the SSDP location column give for one found server: its
	/// service list, its IP address with port, and its location.
	/// </summary>
	internal sealed class RouterInfo : IDisposable
	{
		public string ServiceList;
		public string IPwPort;
		public string Location;

		public RouterInfo()
		{
			ServiceList = null;
			IPwPort = null;
			Location = null;
		}

		public RouterInfo(string serviceList, string ipwPort, string location)
		{
			ServiceList = serviceList;
			IPwPort = ipwPort;
			Location = location;
		}
		public void Dispose()
		{
		}
	}
	internal sealed class DynamicTotr64Device : Fendavel.RtrAgent.ITOTR64Device
	{
		/// <summary>
		/// Stays IntPtr.Zero until Init fills it by reference, and every other method passes it on
		/// as is, so calls made before Init pass a zero handle.
		/// </summary>
		public IntPtr Handle;

		public DynamicTotr64Device()
		{
		}
		public int Init(bool traceOn)
		{
			// The native result is returned unchanged; the ERROR_ methods give the values to
			// compare it with: 0, 2 and 1413.
			return NativeMethods.TOTR64Device_Init2(ref this.Handle, traceOn);
		}
		public int ERROR_SUCCESS()
		{
			return ErrorCodes.Success;
		}
		public int ERROR_FILE_NOT_FOUND()
		{
			return ErrorCodes.FileNotFound;
		}
		public int ERROR_INVALID_INDEX()
		{
			return ErrorCodes.InvalidIndex;
		}
		public int FindRouterEx(string gatewayIP, int duration)
		{
			return NativeMethods.TOTR64Device_FindRouterEx2(gatewayIP, duration, this.Handle);
		}
		public int FindRouterExEx(string gatewayIP, string adapterIP, int duration)
		{
			return NativeMethods.TOTR64Device_FindRouterExEx2(gatewayIP, adapterIP, duration, this.Handle);
		}
		/// <summary>
		/// The buffer pointer and its size come back through the ref parameters.
		/// </summary>
		public int GetSSDPData(int iRtrNo, int iType, ref IntPtr lpBuf, ref int iSize)
		{
			return NativeMethods.TOTR64Device_GetSSDPData2(iRtrNo, iType, ref lpBuf, ref iSize, this.Handle);
		}
		/// <summary>
		/// Both the service list and the port data come back as pointer and length pairs through
		/// ref parameters.
		/// </summary>
		public int GetServiceList(int iRtrNo, ref IntPtr pServiceList, ref int dwServiceListLen, ref IntPtr pPort, ref int dwlenIPwPort)
		{
			return NativeMethods.TOTR64Device_GetServiceList2(iRtrNo, ref pServiceList, ref dwServiceListLen, ref pPort, ref dwlenIPwPort, this.Handle);
		}
		public int Cleanup()
		{
			return NativeMethods.TOTR64Device_Cleanup2(this.Handle);
		}
		public int Break()
		{
			return NativeMethods.TOTR64Device_Break2(this.Handle);
		}
	}
	internal sealed class NativeTotr64Device : Fendavel.RtrAgent.ITOTR64Device
	{
		/// <summary>
		/// Plays the same role as DynamicTotr64Device.Handle, for the entry points without the 2
		/// suffix.
		/// </summary>
		public IntPtr Handle;

		public NativeTotr64Device()
		{
		}
		/// <summary>
		/// Returns the native result directly, as every method of this class does.
		/// </summary>
		public int Init(bool traceOn)
		{
			return NativeMethods.TOTR64Device_Init(ref this.Handle, traceOn);
		}
		public int ERROR_SUCCESS()
		{
			return ErrorCodes.Success;
		}
		public int ERROR_FILE_NOT_FOUND()
		{
			return ErrorCodes.FileNotFound;
		}
		public int ERROR_INVALID_INDEX()
		{
			return ErrorCodes.InvalidIndex;
		}
		public int FindRouterEx(string gatewayIP, int duration)
		{
			return NativeMethods.TOTR64Device_FindRouterEx(gatewayIP, duration, this.Handle);
		}
		public int FindRouterExEx(string gatewayIP, string adapterIP, int duration)
		{
			return NativeMethods.TOTR64Device_FindRouterExEx(gatewayIP, adapterIP, duration, this.Handle);
		}
		public int GetSSDPData(int iRtrNo, int iType, ref IntPtr lpBuf, ref int iSize)
		{
			return NativeMethods.TOTR64Device_GetSSDPData(iRtrNo, iType, ref lpBuf, ref iSize, this.Handle);
		}
		public int GetServiceList(int iRtrNo, ref IntPtr pServiceList, ref int dwServiceListLen, ref IntPtr pPort, ref int dwlenIPwPort)
		{
			return NativeMethods.TOTR64Device_GetServiceList(iRtrNo, ref pServiceList, ref dwServiceListLen, ref pPort, ref dwlenIPwPort, this.Handle);
		}
		public int Cleanup()
		{
			return NativeMethods.TOTR64Device_Cleanup(this.Handle);
		}
		public int Break()
		{
			return NativeMethods.TOTR64Device_Break(this.Handle);
		}
	}
}
