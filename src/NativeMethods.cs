/*
 * Declares P/Invoke entry points into two native helper libraries with identical signatures: the
 * unsuffixed methods bind TOTR64Device6.dll, and the methods ending in 2 bind TOTR64Device3.dll.
 * Init fills an instance handle that every other call takes as its last argument, so Init comes
 * first and Cleanup last. Strings are passed as ANSI LPStr, and results come back as IntPtr
 * buffers with lengths.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class NativeMethods
{
  [DllImport(".\\TOTR64Device6.dll", EntryPoint = "TOTR64Device_Cleanup")]
  public static extern int TOTR64Device_Cleanup(IntPtr iInstance);

  /// <summary>
  /// traceOn has no MarshalAs, so it is marshalled as the default four-byte Win32 BOOL.
  /// </summary>
  [DllImport(".\\TOTR64Device6.dll", EntryPoint = "TOTR64Device_Init")]
  public static extern int TOTR64Device_Init(ref IntPtr iInstance, bool traceOn);

  [DllImport(".\\TOTR64Device6.dll", EntryPoint = "TOTR64Device_Break", CharSet = CharSet.Auto)]
  public static extern int TOTR64Device_Break(IntPtr iInstance);

  /// <summary>
  /// Ints marked U4 are passed as unsigned 32-bit values, so a negative duration or index reaches
  /// the library as a large unsigned number; for example, -1 arrives as 4294967295.
  /// </summary>
  [DllImport(".\\TOTR64Device6.dll", EntryPoint = "TOTR64Device_FindRouterExEx", CharSet = CharSet.Ansi)]
  public static extern int TOTR64Device_FindRouterExEx([MarshalAs(UnmanagedType.LPStr)] string pszGatewayAddr, [MarshalAs(UnmanagedType.LPStr)] string pszIPAddr, [MarshalAs(UnmanagedType.U4)] int duration, IntPtr iInstance);

  /// <summary>
  /// The ref pointer and length are in-out: the caller passes in its current values and receives a
  /// buffer pointer and its length back.
  /// </summary>
  [DllImport(".\\TOTR64Device6.dll", EntryPoint = "TOTR64Device_GetSSDPData", CharSet = CharSet.Ansi)]
  public static extern int TOTR64Device_GetSSDPData([MarshalAs(UnmanagedType.U4)] int Index, [MarshalAs(UnmanagedType.U4)] int iType, ref IntPtr pchSSDPServerName, ref int dwSSDPServerNameLen, IntPtr iInstance);

  [DllImport(".\\TOTR64Device6.dll", EntryPoint = "TOTR64Device_GetServiceList", CharSet = CharSet.Ansi)]
  public static extern int TOTR64Device_GetServiceList([MarshalAs(UnmanagedType.U4)] int Index, ref IntPtr pchServiceList, ref int dwServiceListLen, ref IntPtr pchIPwPort, ref int dwIPwPortLen, IntPtr iInstance);

  [DllImport(".\\TOTR64Device6.dll", EntryPoint = "TOTR64Device_FindRouterEx", CharSet = CharSet.Ansi)]
  public static extern int TOTR64Device_FindRouterEx([MarshalAs(UnmanagedType.LPStr)] string pszIPAddr, [MarshalAs(UnmanagedType.U4)] int duration, IntPtr iInstance);

  /// <summary>
  /// Same entry points and signatures as above, bound to TOTR64Device3.dll; the 2 suffix keeps the
  /// method names distinct, since C# can't declare two methods with the same signature.
  /// </summary>
  [DllImport(".\\TOTR64Device3.dll", EntryPoint = "TOTR64Device_Cleanup")]
  public static extern int TOTR64Device_Cleanup2(IntPtr iInstance);

  [DllImport(".\\TOTR64Device3.dll", EntryPoint = "TOTR64Device_Init")]
  public static extern int TOTR64Device_Init2(ref IntPtr iInstance, bool traceOn);

  [DllImport(".\\TOTR64Device3.dll", EntryPoint = "TOTR64Device_Break", CharSet = CharSet.Auto)]
  public static extern int TOTR64Device_Break2(IntPtr iInstance);

  [DllImport(".\\TOTR64Device3.dll", EntryPoint = "TOTR64Device_FindRouterExEx", CharSet = CharSet.Ansi)]
  public static extern int TOTR64Device_FindRouterExEx2([MarshalAs(UnmanagedType.LPStr)] string pszGatewayAddr, [MarshalAs(UnmanagedType.LPStr)] string pszIPAddr, [MarshalAs(UnmanagedType.U4)] int duration, IntPtr iInstance);

  [DllImport(".\\TOTR64Device3.dll", EntryPoint = "TOTR64Device_GetSSDPData", CharSet = CharSet.Ansi)]
  public static extern int TOTR64Device_GetSSDPData2([MarshalAs(UnmanagedType.U4)] int Index, [MarshalAs(UnmanagedType.U4)] int iType, ref IntPtr pchSSDPServerName, ref int dwSSDPServerNameLen, IntPtr iInstance);

  [DllImport(".\\TOTR64Device3.dll", EntryPoint = "TOTR64Device_GetServiceList", CharSet = CharSet.Ansi)]
  public static extern int TOTR64Device_GetServiceList2([MarshalAs(UnmanagedType.U4)] int Index, ref IntPtr pchServiceList, ref int dwServiceListLen, ref IntPtr pchIPwPort, ref int dwIPwPortLen, IntPtr iInstance);

  [DllImport(".\\TOTR64Device3.dll", EntryPoint = "TOTR64Device_FindRouterEx", CharSet = CharSet.Ansi)]
  public static extern int TOTR64Device_FindRouterEx2([MarshalAs(UnmanagedType.LPStr)] string pszIPAddr, [MarshalAs(UnmanagedType.U4)] int duration, IntPtr iInstance);
}
