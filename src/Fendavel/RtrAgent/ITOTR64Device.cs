/*
 * The discovery helper as SSDPDiscover uses it: DynamicTotr64Device and NativeTotr64Device put the
 * native entry points of NativeMethods behind these members. The ERROR_ methods give the codes that
 * the other members return: success, no router found, and an index past the last answer.
 */
using System;

namespace Fendavel.RtrAgent
{
  public interface ITOTR64Device
  {
    int Init(bool traceOn);
    int ERROR_SUCCESS();
    int ERROR_FILE_NOT_FOUND();
    int ERROR_INVALID_INDEX();
    int FindRouterEx(string gatewayIP, int duration);
    int FindRouterExEx(string gatewayIP, string adapterIP, int duration);
    int GetSSDPData(int iRtrNo, int iType, ref IntPtr lpBuf, ref int iSize);
    int GetServiceList(int iRtrNo, ref IntPtr pServiceList, ref int dwServiceListLen, ref IntPtr pPort, ref int dwlenIPwPort);
    int Cleanup();
    int Break();
  }
}
