/*
 * Fetches a router's statistics page over a raw socket and turns its tab-separated status lines
 * into an internet connection state, a WAN flag and a WAN IP address. It also declares the data
 * carriers that detection, status and WLAN requests fill in, and the event-argument classes that
 * carry those results with a reference number and a router MAC. MacAddress supplies
 * case-insensitive equality so MACs can be compared and used as keys. RouterContext groups the
 * TOTR64 service proxies and wait state kept per router, and ValidCertificatePolicy is a
 * certificate check for HTTPS requests.
 */
using System;
using System.IO;
using System.Net;
using System.Collections;
using System.Threading;
using System.Net.Sockets;
using Fendavel.RtrAgent;
using TOTR64;
using TOTR64.TOTR64Errors;
using TOTR64.InternetGatewayDevice.DeviceInfo;
using TOTR64.InternetGatewayDevice.DeviceConfig;
using TOTR64.WANDevice.WANDSLInterfaceConfig;
using TOTR64.WANDevice.WANConnectionDevice.WANPPPConnection;
using TOTR64.InternetGatewayDevice.X_WANDeviceConfig;
using TOTR64.LANDevice.WLANConfiguration;
using TOTR64.InternetGatewayDevice.X_VoIP;
using TOTR64.WANDevice.WANCommonInterfaceConfig;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Fendavel.RtrAgent
{
     /// <summary>
     /// Checks the router by reading its statistics page rather than through TOTR64 calls, and
     /// writes the results into inherited fields (m_eInetStatus, m_bIsWANConnected, m_strWANIpAddr,
     /// m_strFirmware, m_bIsTOnlineProvider) for the base class and callers to read.
     /// </summary>
     sealed public class COCtrlStatPageDial:CSpeedPortDial, IDisposable
    {
        #region constructor
        /// <summary>
        /// Starts as not provider, not connected and UNKNOWN, so a caller reading the fields before
        /// any check sees a neutral state.
        /// </summary>
        public COCtrlStatPageDial( WebUIHost host )
            :
            base( host )
        {
            m_bIsTOnlineProvider = false;
            m_bIsWANConnected    = false;
            m_eInetStatus        = EINETSTATE.UNKNOWN;
        }
        #endregion

        #region private helper METHODS

   #region private "WANStatusStatus" doSetStatus_WAN_Status
        /// <summary>
        /// Handles a WANSTATSTATUS line: the character right after the tag and tab decides the
        /// state, and only the character "1" counts as connected.
        /// </summary>
        private int SetWanStatus( string strLine, int nPos )
        {
            // Any recognised status line sets m_strFirmware to "OK", whatever the status value is.
            m_strFirmware         =  "OK"  ;
            nPos                 += "WANSTATSTATUS\t".Length;
            // If the line ends right after the tab, Substring throws, and the catch in
            // InternalCheck turns that into the errorHandler result.
            string strValue       = strLine.Substring( nPos, 1 );
            if(strValue.Equals(  "1"  ))
            {
                m_bIsWANConnected     = true;
                m_eInetStatus         = EINETSTATE.INETCONNECTED;
            }
            else
            {
                m_bIsWANConnected     = false;
                // Offline is set only when no earlier line has set a state. For example, a DSL
                // line with "0" followed by a status line with "0" leaves NODSLACCESS in place,
                // while the reverse order gives INETOFFLINE and then NODSLACCESS.
                if(EINETSTATE.UNKNOWN == m_eInetStatus)
                    m_eInetStatus     = EINETSTATE.INETOFFLINE;
            }
            // The return value is the same every time and InternalCheck ignores it.
            return 1;
        }
   #endregion
   #region private "WANSTATDSLSTATUS" doGet_WANSTATDSLSTATUS
        /// <summary>
        /// Any value other than "1" sets NODSLACCESS without condition, replacing an earlier
        /// INETCONNECTED or INETOFFLINE. A "1" leaves the state untouched.
        /// </summary>
        private int CheckDslStatus( string strLine, int nPos )
        {
            nPos                 += "WANSTATDSLSTATUS\t".Length;
            string strValue       = strLine.Substring( nPos, 1 );
            if(!strValue.Equals(  "1"  ))
                m_eInetStatus     = EINETSTATE.NODSLACCESS;
            return 1;
        }
  #endregion
  #region private "WANSTATINTERFACESTATUS" doGet_WANSTATINTERFACESTATUS
        /// <summary>
        /// Any value other than "1" sets INETBLOCKED without condition, so whichever of the DSL or
        /// interface lines comes later in the response wins.
        /// </summary>
        private int CheckInterfaceStatus( string strLine, int nPos )
        {
            nPos                 += "WANSTATINTERFACESTATUS\t".Length;
            string strValue       = strLine.Substring( nPos, 1 );
            if(!strValue.Equals(  "1"  ))
                m_eInetStatus     = EINETSTATE.INETBLOCKED;
            return 1;
        }
  #endregion
  #region private "WANSTATINTERFACEIPADDR" doGet_WANSTATINTERFACEIPADDR
        /// <summary>
        /// The address is the text between the tag's tab and the next tab, so
        /// "WANSTATINTERFACEIPADDR\tX\tY" yields "X". With no following tab, IndexOf returns -1,
        /// the length becomes negative and Substring throws, which the caller's catch handles.
        /// </summary>
        private int ReadWanIpAddress( string strLine, int nPos )
        {
            nPos                 += "WANSTATINTERFACEIPADDR\t".Length;
            int nEnd              = strLine.IndexOf(  '\t'  , nPos);
            m_strWANIpAddr        = strLine.Substring( nPos, nEnd-nPos );
            return 1;
        }
  #endregion
        #endregion
        #region override public "dial" methods
        /// <summary>
        /// Passing true makes the first non-comment line of the page mark the router as a TOnline
        /// provider.
        /// </summary>
        public override int InitialCheck(string strRouterAddr)
        {
            return InternalCheck(strRouterAddr,true);
        }
        /// <summary>
        /// Passing false leaves m_bIsTOnlineProvider at whatever an earlier check set.
        /// </summary>
        public override int OnlineCheck(string strRouterAddr)
        {
            return InternalCheck(strRouterAddr,false);
        }
        /// <summary>
        /// Returns 0 when at least one known tag was parsed, 304 when the page had none, or
        /// errorHandler's value when anything throws. The whole response is read before any line is
        /// parsed.
        /// </summary>
        private int InternalCheck(string strRouterAddr, bool bInitial)
        {
            // Both InitialCheck and OnlineCheck log the same "InitialCheck" texts.
            Ouput.WriteLine( "InitialCheck..." );
            try
            {
                // The tag is appended with no separator, so strRouterAddr must be an absolute URI
                // ending in a path separator. A relative or malformed value makes the Uri
                // constructor throw, and the catch handles it.
                string strUrl         = strRouterAddr + "FENSTERSTATISTIK";
                Uri uri               = new Uri(strUrl);
                // Only the host part and path are passed on. Port 80 is fixed here regardless of
                // any port or scheme in the address.
                TextReader reader     = m_WebUIHost.SocketSendReceive( uri.Authority, uri.AbsolutePath, 80 );
                ArrayList lines       = new ArrayList(100);
                // Reading stops when ReadLine returns null at the end of the stream. The lines are
                // buffered so the parse loop below works on a fixed list.
                while(true)
                {
                    string strRead    = reader.ReadLine();
                    if( null==strRead )
                        break;
                    lines.Add( strRead );
                }
                // The state is reset on every check so an earlier result cannot leak in.
                // m_bIsWANConnected is not reset here; it keeps its previous value until a
                // WANSTATSTATUS line arrives.
                m_eInetStatus         = EINETSTATE.UNKNOWN;
                int nFound            = 0;
                int nPos              = 0;
                int nIndex            = 0;
                while( nIndex < lines.Count )
                {
                    string strLine    = lines[ nIndex ] as string;
                    nIndex++;
                    // The list holds only strings added above, so this stops the loop only on an
                    // unexpected entry.
                    if( strLine == null )
                        break;
                    // Skipping lines shorter than two characters also keeps the strLine[1] test
                    // below inside the string.
                    if( strLine.Length < 2 )
                        continue;
                    // A slash in the first or second character marks a comment line, so lines such
                    // as "//x" or "a/b" are skipped.
                    if( strLine[ 0 ] == '/' )
                        continue;
                    if( strLine[ 1 ] == '/' )
                        continue;
                    // bInitial is a local copy, so the provider flag is set at most once per call.
                    // It is set by the first non-comment line even if that line carries no tag,
                    // and even if the call later returns 304.
                    if( bInitial )
                    {
                        m_bIsTOnlineProvider  = true;
                        bInitial              = false;
                    }
                    // Each tag match ends with continue, so a line is handled by at most one tag,
                    // checked in the order status, DSL, interface, IP.
                    nPos              = strLine.IndexOf(  "WANSTATSTATUS\t"  );
                    if(-1 != nPos)
                    {
                        nFound++;
                        SetWanStatus(strLine, nPos);
                        continue;
                    }
                    nPos              = strLine.IndexOf(  "WANSTATDSLSTATUS\t"  );
                    if(-1 != nPos)
                    {
                        nFound++;
                        CheckDslStatus(strLine, nPos);
                        continue;
                    }
                    nPos              = strLine.IndexOf(  "WANSTATINTERFACESTATUS\t"  );
                    if(-1 != nPos)
                    {
                        nFound++;
                        CheckInterfaceStatus(strLine, nPos);
                        continue;
                    }
                    // The IP line is read only while the WAN counts as connected. That means
                    // WANSTATSTATUS must come earlier in the response, or a previous call must
                    // have left the flag true.
                    if(false == m_bIsWANConnected)
                        continue;
                    nPos              = strLine.IndexOf(  "WANSTATINTERFACEIPADDR\t"  );
                    if(-1 != nPos)
                    {
                        nFound++;
                        ReadWanIpAddress(strLine, nPos);
                    }
                }
                // Text arrived but no known tag was found, for example a page in another format,
                // so the check fails with 304 instead of reporting an empty state as success.
                if(0 == nFound)
                {
                    Ouput.WriteLine( "Error_in_InitialCheck..." );
                    return 304;
                }
            }
            catch( Exception ex )
            {
                // Socket, URI and parsing errors all end here, and errorHandler's result becomes
                // this method's return value.
                return errorHandler(ex);
            }
            Ouput.WriteLine( "InitialCheck...ok" );
            return 0;
        }
        #endregion
        #region Dispose
        /// <summary>
        /// Holds nothing to release. It is the hook the Dispose pattern calls when disposing is
        /// true.
        /// </summary>
        private void ReleaseResources()
        {
        }
        /// <summary>
        /// Cleanup runs only for explicit disposal (disposing true), not from a finalizer path.
        /// </summary>
        protected void Dispose( bool disposing )
        {
            if(disposing)
                ReleaseResources();
        }
        /// <summary>
        /// Calls Dispose(true) and then GC.SuppressFinalize, so the runtime skips finalization for
        /// this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
namespace App.Discovery
{
    #region sealed internal class ValidCertificatePolicy
    /// <summary>
    /// An ICertificatePolicy decides, through CheckValidationResult, whether a server certificate
    /// is accepted for a WebRequest. This is the older hook that
    /// ServicePointManager.CertificatePolicy consults.
    /// </summary>
    sealed internal class ValidCertificatePolicy:System.Net.ICertificatePolicy
    {
        public ValidCertificatePolicy ()
        {
        }

		public bool CheckValidationResult(System.Net.ServicePoint sp, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Net.WebRequest req, int problem)
		{
			// Only a certificate without any validation problem is accepted.
			return 0 == problem;
		}
    }
    #endregion
    #region  "detect" fields

    /// <summary>
    /// Holds, for one router, the proxy objects for its TOTR64 services together with its address,
    /// MAC, and cancel and completion state.
    /// </summary>
    sealed internal class RouterContext
    {
        private TOTR64.CRouterProxy                                                                 routerProxy;
        private TOTR64.InternetGatewayDevice.DeviceInfo.CDeviceInfo                                 deviceInfo;
        private TOTR64.WANDevice.WANConnectionDevice.WANPPPConnection.CWANPPPConnection             wanPppConnection;
        private TOTR64.WANDevice.WANDSLInterfaceConfig.CWANDSLInterfaceConfig                       wanDslInterfaceConfig;
        private TOTR64.InternetGatewayDevice.DeviceConfig.CDeviceConfig                             deviceConfig;
        private TOTR64.InternetGatewayDevice.X_WANDeviceConfig.CX_WANDeviceConfig                   wanDeviceConfig;
        private TOTR64.LANDevice.WLANConfiguration.CWLANConfiguration                               wlanConfiguration;
        private TOTR64.InternetGatewayDevice.X_VoIP.CX_VoIP                                         voip;
        private TOTR64.WANDevice.WANCommonInterfaceConfig.CWANCommonInterfaceConfig                 wanCommonInterfaceConfig;
        /// <summary>
        /// True from construction, marking a context that has not yet been processed.
        /// </summary>
        private bool                                                                                isNew;
        private DeviceDiscovery                                                                     discovery;
        private bool                                                                                isCancelled                = false;

        /// <summary>
        /// Starts false by default, and waitEvent starts null until one is assigned, so any wait on
        /// it needs an event set first.
        /// </summary>
        private      bool                                                                           isCompleted;
        private ManualResetEvent                                                                    waitEvent;

        public MacAddress                                                                           RouterMac;
        public string                                                                               RouterAddress;

        /// <summary>
        /// Only some proxies are set to null here. The rest (deviceConfig, wanDeviceConfig,
        /// wlanConfiguration, wanCommonInterfaceConfig) are null by default anyway.
        /// </summary>
        public RouterContext( DeviceDiscovery discovery )
        {
            routerProxy                = null;
            this.discovery             = discovery;
            deviceInfo                 = null;
            wanPppConnection           = null;
            wanDslInterfaceConfig      = null;
            voip                       = null;
            isNew                      = true;
        }
    }
    #endregion
}
namespace Fendavel.RtrAgent
{
    #region sealed public class TDetectResult
    /// <summary>
    /// Plain carrier of one router detection result: router type, firmware, addresses, line rates,
    /// uptimes, byte counters and TOTR64 error details. Public fields are written and read
    /// directly.
    /// </summary>
    sealed public class TDetectResult:IDisposable
    {
        /// <summary>
        /// Sets only the outcome. Every other field keeps the initial value given below.
        /// </summary>
        public TDetectResult ( E_ACTIONRESULT Result )
        {
            m_eResult                = Result;
        }
        /// <summary>
        /// Leaves m_eResult at the enum's zero value.
        /// </summary>
        public TDetectResult ()
        {
        }
        public E_CONNECTION_STATUS   m_ConnectionStatus;
        public uint                  m_ulTR64Errorcode;
        public string                m_strTR64Errordescription;
        public string                m_strServiceMethod;

        /// <summary>
        /// Initial values describe "nothing detected yet": UNKNOWN type, empty strings and zero
        /// counters.
        /// </summary>
        public MTOCFG_ROUTERTYP      m_eRouterType            =MTOCFG_ROUTERTYP.UNKNOWN;
        public string                m_strFirmware            =String.Empty;
        public string                m_strRouterAddress       =String.Empty;

        public E_ACTIONRESULT        m_eResult;

        public EINETSTATE            m_lastInetState          =EINETSTATE.UNKNOWN;
        public int                   m_lastLanError           =0;
        public bool                  m_bLastDetectSuccessfull =false;
        public bool                  m_bIsWANConnected        =false;
        public string                m_strWANIpAddr           =String.Empty;
        public int                   m_lUpstreamBitRate       =0;
        public int                   m_lDownstreamBitRate     =0;
        /// <summary>
        /// Unlike the other flags, this one starts true, so the WAN IP counts as detectable until a
        /// detection says otherwise.
        /// </summary>
        public bool                  m_bWanIPDetectable       =true;
        public bool                  m_bIsTR064               =false;
        public string                m_strRouterMAcAddresse   =String.Empty;
        public string                m_strReceivedIPAddress   =String.Empty;
        public string                m_strModelName           =String.Empty;
        public string                m_strSerialNumber        =String.Empty;
        public string                m_strProvisioningCode    =String.Empty;
        public int                   m_UpTime                 =0;
        public int                   m_WANUpTime              =0;
        public string                m_strLastConnectionError =String.Empty;
        public string                m_strLastAthErrorInfo    =String.Empty;
        public uint                  m_uiNewTotalBytesSent    =0;
        public uint                  m_uiNewTotalBytesReceived=0;
        public string                m_strWANAccessMode       =String.Empty;
        #region sealed public class TDetectResult.Dispose
        private void ReleaseResources()
        {
        }
        protected void Dispose( bool disposing )
        {
            if(disposing)
                ReleaseResources();
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
    #endregion
    #region sealed public class TStatusResult
    /// <summary>
    /// Plain carrier of one status poll: internet state, WAN flag and IP, rates, uptimes, byte
    /// counters, and TOTR64 error details for a failing service method.
    /// </summary>
    sealed public class TStatusResult:IDisposable
    {
        /// <summary>
        /// Sets only the outcome. The other fields keep their initial values.
        /// </summary>
        public TStatusResult ( E_ACTIONRESULT Result )
        {
            m_eResult=Result;
        }
        public TStatusResult ()
        {
        }
        public int                   m_UpTime                 =0;
        public E_CONNECTION_STATUS   m_ConnectionStatus;
        public uint                  m_ulTR64Errorcode;
        public string                m_strTR64Errordescription;
        public string                m_strServiceMethod;
        public E_ACTIONRESULT        m_eResult;
        public bool                  m_bIsTOnlineProvider     =false;
        public string                m_strFirmware            =String.Empty;
        public bool                  m_bIsWANConnected        =false;
        public int                   m_WANUpTime              =0;
        public string                m_strLastConnectionError =String.Empty;
        public EINETSTATE            m_eInetStatus            =EINETSTATE.UNKNOWN;
        public string                m_strWANIpAddr           =String.Empty;
        public int                   m_lUpstreamBitRate       =0;
        public int                   m_lDownstreamBitRate     =0;
        public int                   m_LastLanError           =0;
        public string                m_strLastAthErrorInfo    =String.Empty;
        public uint                  m_uiNewTotalBytesSent    =0;
        public uint                  m_uiNewTotalBytesReceived=0;
        public bool                  m_bLastStatusSuccessfull =false;
        /// <summary>
        /// Starts true like its TDetectResult counterpart, while every other flag here starts
        /// false.
        /// </summary>
        public bool                  m_bWanIPDetectable       =true;
        public string                m_strWANAccessMode       =String.Empty;
        public string                m_strPhysicalLinkStatus  =String.Empty;
  #region sealed public class TStatusResult.Dispose
        private void ReleaseResources()
        {
        }
        protected void Dispose( bool disposing )
        {
            if(disposing)
                ReleaseResources();
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
    #endregion
    #region sealed public class TWLANTransferConfigData
    /// <summary>
    /// Carries WLAN settings to send to or read from a router, together with the action to take and
    /// the TOTR64 error details of the last call.
    /// </summary>
    sealed public class TWLANTransferConfigData:IDisposable
    {
        public E_TRT_CONFIG_ACTIONS  m_RTR_CONFIG_ACTIONS     =E_TRT_CONFIG_ACTIONS.NOTHING;
        public bool                  m_Enable                 =false;
        public bool                  m_BeaconAdvertisement    =false;
        public string                m_SSID                   ="";
        public E_WLAN_BEACON_TYPE    m_BeaconType             =E_WLAN_BEACON_TYPE.UNKNOWN;
        public string                m_EncryptionKey          ="";
        public string                m_strProvisioningCode    ="";
        /// <summary>
        /// These two start as null while the other strings start empty, so code reading them has to
        /// allow for null.
        /// </summary>
        public string                m_RouterConfigPwd        = null;
        public string                m_BSSID                  = null;
        public uint                  m_ulTR64Errorcode        = 0;
        public string                m_strTR64Errordescription="";
        public string                m_strServiceMethod       ="";
        /// <summary>
        /// Starts as OK, so a transfer that never sets a result reads as successful.
        /// </summary>
        public E_ACTIONRESULT        m_eResult                = E_ACTIONRESULT.OK;
        #region sealed public class TWLANTransferConfigData.Dispose
        private void ReleaseResources()
        {
        }
        protected void Dispose( bool disposing )
        {
            if(disposing)
                ReleaseResources();
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
    #endregion
    #region sealed public class TWLANGetInfoResult
    /// <summary>
    /// Carries the values returned by a WLAN info query, plus the allowed length ranges and
    /// character sets for SSID, PSK and passphrase.
    /// </summary>
    sealed public class TWLANGetInfoResult:IDisposable
    {
        /// <summary>
        /// Both enable flags start true. The length limits start at 0, which a caller should not
        /// take as a real limit before a query has filled them.
        /// </summary>
        public bool                  m_NewEnable                 =true;
        public string                m_NewStatus                 ="";
        public string                m_NewMaxBitRate             ="";
        public uint                  m_NewChannel                =0;
        public string                m_NewSSID                   ="";
        public string                m_NewBeaconType             ="";
        public bool                  m_NewMACAddressControlEnabled=true;
        public string                m_NewStandard               ="";
        public string                m_NewBSSID                  ="";
        public string                m_NewBasicEncryptionModes   ="";
        public string                m_NewBasicAuthenticationMode="";
        public int                   m_NewMaxCharsSSID           =0;
        public int                   m_NewMinCharsSSID           =0;
        public string                m_NewAllowedCharsSSID       ="";
        public int                   m_NewMinCharsPSK            =0;
        public int                   m_NewMaxCharsPSK            =0;
        public string                m_NewAllowedCharsPSK        ="";
        public int                   m_NewMinCharsKeyPassphrase  =0;
        public int                   m_NewMaxCharsKeyPassphrase  =0;
        public string                m_NewAllowedCharsKeyPassphrase="";
        public uint                  m_ulTR64Errorcode           =0;
        public string                m_strTR64Errordescription   ="";
        public string                m_strServiceMethod          ="";
        public E_ACTIONRESULT        m_eResult                   =E_ACTIONRESULT.OK;
        #region sealed public class TWLANGetInfoResult.Dispose
        private void ReleaseResources()
        {
        }
        protected void Dispose( bool disposing )
        {
            if(disposing)
                ReleaseResources();
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
    #endregion
    #region sealed public class MacAddress
    /// <summary>
    /// Wraps a MAC string and compares it without regard to letter case, so it can serve as a
    /// dictionary key or be compared with ==.
    /// </summary>
    sealed public class MacAddress: IEquatable<MacAddress>
    {
        private string m_strMac;

        /// <summary>
        /// The string is stored as given. Case is normalised only inside Equals and GetHashCode.
        /// </summary>
        public MacAddress(string mac)
        {
            m_strMac = mac;
        }

        public override string ToString()
        {
            return m_strMac;
        }
  #region sealed public class MacAddress.Equals
        public override bool Equals(object obj)
        {
            if(obj==null)
                return false;
            // Only an exact MacAddress is accepted, so any other type compares unequal before the
            // typed Equals runs.
            if(obj.GetType() != GetType())
                return false;
            return Equals((MacAddress)obj);
        }

        /// <summary>
        /// Null and empty strings count as the same value, so MacAddress(null) equals
        /// MacAddress(""). A null other object is never equal.
        /// </summary>
        public bool Equals(MacAddress other)
        {
            if(null == (object)other)
                return false;
            if(String.IsNullOrEmpty(m_strMac))
                return String.IsNullOrEmpty(other.m_strMac);
            if(String.IsNullOrEmpty(other.m_strMac))
                return false;
            // ToUpperInvariant makes "aa:bb" equal "AA:BB", with the same result under any culture
            // setting.
            return m_strMac.ToUpperInvariant() == other.m_strMac.ToUpperInvariant();
        }

        /// <summary>
        /// Hashes the upper-case form, and gives 0 for null or empty, so values that are equal
        /// under Equals always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            if(String.IsNullOrEmpty(m_strMac))
                return 0;
            return m_strMac.ToUpperInvariant().GetHashCode();
        }

        /// <summary>
        /// Casting to object keeps the null checks from calling this operator again. Two null
        /// references are equal, and a null reference never equals an instance.
        /// </summary>
        public static bool operator ==(MacAddress mac1, MacAddress mac2)
        {
            if(null == (object)mac1)
                return null == (object)mac2;
            return mac1.Equals(mac2);
        }

        /// <summary>
        /// Defined through == so the two operators always agree.
        /// </summary>
        public static bool operator !=(MacAddress mac1, MacAddress mac2)
        {
            return !(mac1 == mac2);
        }
  #endregion
    }
    #endregion
    #region public class TRtrAgentEventArgs
    /// <summary>
    /// Base for all agent events: a caller-supplied reference number that links an event to its
    /// request, and the MAC of the router concerned.
    /// </summary>
    public class TRtrAgentEventArgs:EventArgs
    {
        public int m_referer;

        public MacAddress Mac;

        public TRtrAgentEventArgs ( int refer, MacAddress mac )
        {
            m_referer=refer;
            Mac=mac;
        }
    }
    #endregion
    #region sealed public class TRtrAgentDetectionEventArgs
    /// <summary>
    /// Carries one or more detection results. The Mac of the base class is always null here.
    /// </summary>
    sealed public class TRtrAgentDetectionEventArgs:TRtrAgentEventArgs
    {
        public TDetectResult[] m_TDetectResult;
        public int Count;

        /// <summary>
        /// count is stored as given and not checked against the array length.
        /// </summary>
        public TRtrAgentDetectionEventArgs ( TDetectResult[] retTDetectResult, int Refer, int count ) : base ( Refer, null )
        {
            m_TDetectResult=retTDetectResult;
            Count=count;
        }

        /// <summary>
        /// Wraps the single result in a one-element array so subscribers read both forms the same
        /// way.
        /// </summary>
        public TRtrAgentDetectionEventArgs ( TDetectResult retTDetectResult, int Refer ) : base ( Refer, null )
        {
            m_TDetectResult=new TDetectResult[ 1 ];
            m_TDetectResult[ 0 ]=retTDetectResult;
            Count=0;
        }
    }
    #endregion
    #region sealed public class TRtrAgentCheckStateEventArgs
    /// <summary>
    /// Pairs one status poll result with the router's MAC.
    /// </summary>
    sealed public class TRtrAgentCheckStateEventArgs:TRtrAgentEventArgs
    {
        public TStatusResult m_TStatusResult;

        public TRtrAgentCheckStateEventArgs ( TStatusResult retTStatusResult, int Refer, MacAddress mac ) : base ( Refer, mac )
        {
            m_TStatusResult=retTStatusResult;
        }
    }
    #endregion
    #region sealed public class TRtrAgentDeviceInfoGetInfoEventArgs
    /// <summary>
    /// Pairs a device info result with the router's MAC.
    /// </summary>
    sealed public class TRtrAgentDeviceInfoGetInfoEventArgs:TRtrAgentEventArgs
    {
        public TDeviceInfoGetInfoResult m_TDeviceInfoGetInfoResult;

        public TRtrAgentDeviceInfoGetInfoEventArgs ( TDeviceInfoGetInfoResult m_TDeviceInfoGetInfoResult, int Refer, MacAddress mac ) : base ( Refer, mac )
        {
            this.m_TDeviceInfoGetInfoResult=m_TDeviceInfoGetInfoResult;
        }
    }
    #endregion
    #region sealed public class TRtrAgentWLANGetInfoEventArgs
    /// <summary>
    /// Pairs a WLAN info result with the router's MAC.
    /// </summary>
    sealed public class TRtrAgentWLANGetInfoEventArgs:TRtrAgentEventArgs
    {
        public TWLANGetInfoResult m_TWLANGetInfoResult;

        public TRtrAgentWLANGetInfoEventArgs ( TWLANGetInfoResult m_TWLANGetInfoResult, int Refer, MacAddress mac ) : base ( Refer, mac )
        {
            this.m_TWLANGetInfoResult=m_TWLANGetInfoResult;
        }
    }
    #endregion
    #region sealed public class TRtrAgentSetWLANConfigEventArgs
    /// <summary>
    /// Reports the outcome of one WLAN set action, named by m_Actionname. m_configready is passed
    /// through as given.
    /// </summary>
    sealed public class TRtrAgentSetWLANConfigEventArgs:TRtrAgentEventArgs
    {
        public CTOTR64ActionResult m_retTActionResultSetWLANConfigResult;
        public string m_Actionname;
        public bool m_configready;

        public TRtrAgentSetWLANConfigEventArgs ( CTOTR64ActionResult retTActionResultSetWLANConfigResult, int Refer, MacAddress mac, string Actionname, bool configready ) : base ( Refer, mac )
        {
            m_retTActionResultSetWLANConfigResult=retTActionResultSetWLANConfigResult;
            m_Actionname=Actionname;
            m_configready=configready;
        }
    }
    #endregion
    #region sealed public class TRtrAgentGetWLANConfigEventArgs
    /// <summary>
    /// Returns WLAN settings that were read, together with the action name and a finished flag
    /// supplied by the sender.
    /// </summary>
    sealed public class TRtrAgentGetWLANConfigEventArgs:TRtrAgentEventArgs
    {
        public TWLANTransferConfigData m_retTGetWLANConfigDataResult;
        public string m_Actionname;
        public bool m_finished;

        public TRtrAgentGetWLANConfigEventArgs ( TWLANTransferConfigData retTGetWLANConfigResult, int Refer, MacAddress mac, string Actionname, bool finished ) : base ( Refer, mac )
        {
            m_retTGetWLANConfigDataResult=retTGetWLANConfigResult;
            m_Actionname=Actionname;
            m_finished=finished;
        }
    }
    #endregion
    #region sealed public class TRtrAgenTVoIPWANGetDataEventArgs
    /// <summary>
    /// Returns VoIP/WAN data together with the action name and the sender's finished flag.
    /// </summary>
    sealed public class TRtrAgenTVoIPWANGetDataEventArgs:TRtrAgentEventArgs
    {
        public TVoIPWANGetData m_retTVoIPWANGetDataResult;
        public string m_Actionname;
        public bool m_finished;

        public TRtrAgenTVoIPWANGetDataEventArgs ( TVoIPWANGetData retTVoIPWANGetData, int Refer, MacAddress mac, string Actionname, bool finished ) : base ( Refer, mac )
        {
            m_retTVoIPWANGetDataResult=retTVoIPWANGetData;
            m_Actionname=Actionname;
            m_finished=finished;
        }
    }
    #endregion
    #region sealed public class TRtrAgenTExistingTelefonNumbersEventArgs
    /// <summary>
    /// Returns the existing telephone numbers together with the action name and the sender's
    /// finished flag.
    /// </summary>
    sealed public class TRtrAgenTExistingTelefonNumbersEventArgs:TRtrAgentEventArgs
    {
        public TGetExistingNumbers m_retTExistingTelefonNumbersResult;
        public string m_Actionname;
        public bool m_finished;

        public TRtrAgenTExistingTelefonNumbersEventArgs ( TGetExistingNumbers retTGetExistingTelefonNumbersResult, int Refer, MacAddress mac, string Actionname, bool finished ) : base ( Refer, mac )
        {
            m_retTExistingTelefonNumbersResult=retTGetExistingTelefonNumbersResult;
            m_Actionname=Actionname;
            m_finished=finished;
        }
    }
    #endregion
    #region sealed public class TRtrAgentDoXXXEventArgs
    /// <summary>
    /// Flattens a generic action result into plain fields so subscribers need not hold the
    /// CTOTR64ActionResult.
    /// </summary>
    sealed public class TRtrAgentDoXXXEventArgs:TRtrAgentEventArgs
    {
        public E_ACTIONRESULT m_eResult;
        public uint m_ulTR64Errorcode;
        public string m_strTR64Errordescription;
        public string m_Actionname;
        public bool m_configready;

        public TRtrAgentDoXXXEventArgs ( CTOTR64ActionResult retTActionResultTRtrAgentDoXXXResult, int Refer, MacAddress mac, string Actionname, bool configready ) : base ( Refer, mac )
        {
            // With a null result, every field stays at its default, including m_Actionname and
            // m_configready, even though both were passed in.
            if(null!=retTActionResultTRtrAgentDoXXXResult)
            {
                // This is a plain numeric cast, so the value is not checked against the defined
                // E_ACTIONRESULT members.
                m_eResult = (E_ACTIONRESULT)retTActionResultTRtrAgentDoXXXResult.eResult;
                m_ulTR64Errorcode = retTActionResultTRtrAgentDoXXXResult.ulTR64Errorcode;
                m_strTR64Errordescription=retTActionResultTRtrAgentDoXXXResult.strTR64Errordescription;
                m_Actionname=Actionname;
                m_configready=configready;
            }
        }
    }
    #endregion
    #region sealed public class TRtrAgentWLANGetChannelInfoEventArgs
    /// <summary>
    /// Pairs a WLAN channel info result with the router's MAC.
    /// </summary>
    sealed public class TRtrAgentWLANGetChannelInfoEventArgs:TRtrAgentEventArgs
    {
        public TWLANGetChannelInfoResult m_TWLANGetChannelInfoResult;

        public TRtrAgentWLANGetChannelInfoEventArgs ( TWLANGetChannelInfoResult m_TWLANGetInfoResult, int Refer, MacAddress mac ) : base ( Refer, mac )
        {
            m_TWLANGetChannelInfoResult=m_TWLANGetInfoResult;
        }
    }
    #endregion
    #region sealed public class TRtrAgentWANCommonGetTotalBytesEventArgs
    /// <summary>
    /// Pairs WAN total byte counters with the router's MAC.
    /// </summary>
    sealed public class TRtrAgentWANCommonGetTotalBytesEventArgs:TRtrAgentEventArgs
    {
        public TWANCommonGetTotalBytes m_TWANCommonGetTotalBytesResult;

        public TRtrAgentWANCommonGetTotalBytesEventArgs ( TWANCommonGetTotalBytes m_TWANCommonGetTotalBytesResult, int Refer, MacAddress mac ) : base ( Refer, mac )
        {
            this.m_TWANCommonGetTotalBytesResult=m_TWANCommonGetTotalBytesResult;
        }
    }
    #endregion
    /// <summary>
    /// Declares no members.
    /// </summary>
    sealed public class TRtrAgent
    {
    }
}
