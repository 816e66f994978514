/*
 * STAND-IN for the TOTR64 TR-064 client library, which no package registry serves. It holds only
 * the types this code names, and of CTOTR64ActionResult only the fields that
 * TRtrAgentDoXXXEventArgs reads. None of them talks to a router.
 */
namespace TOTR64
{
    public class CRouterProxy { }
}
namespace TOTR64.TOTR64Errors
{
    public class CTOTR64ActionResult
    {
        public int eResult;
        public uint ulTR64Errorcode;
        public string strTR64Errordescription;
    }
}
namespace TOTR64.InternetGatewayDevice.DeviceInfo { public class CDeviceInfo { } }
namespace TOTR64.InternetGatewayDevice.DeviceConfig { public class CDeviceConfig { } }
namespace TOTR64.InternetGatewayDevice.X_WANDeviceConfig { public class CX_WANDeviceConfig { } }
namespace TOTR64.InternetGatewayDevice.X_VoIP { public class CX_VoIP { } }
namespace TOTR64.WANDevice.WANDSLInterfaceConfig { public class CWANDSLInterfaceConfig { } }
namespace TOTR64.WANDevice.WANConnectionDevice.WANPPPConnection { public class CWANPPPConnection { } }
namespace TOTR64.WANDevice.WANCommonInterfaceConfig { public class CWANCommonInterfaceConfig { } }
namespace TOTR64.LANDevice.WLANConfiguration { public class CWLANConfiguration { } }
