/*
 * Defines the integer codes used when managing routers: internet and connection states, action
 * results, connection triggers, PPP last-connection errors, wireless configuration actions and
 * WLAN beacon types. The enums are plain int values with no behavior, so code that converts to or
 * from them must match these numbers exactly.
 */
using System.Net.Sockets;

namespace Fendavel.RtrAgent
{
  #region TOTR64_Router_Methods
  /// <summary>
  /// Values 2 and 3 have no member, so casting an arbitrary int can yield an unnamed value; UNKNOWN
  /// is 8 here but 7 in E_CONNECTION_STATUS.
  /// </summary>
  public enum EINETSTATE : int
  { 
     NOACCESSDATA        = 0,
     BROKENACCESSDATA    = 1,
     NODSLACCESS         = 4,
     INETBLOCKED         = 5,
     INETOFFLINE         = 6,
     INETCONNECTED       = 7,
     UNKNOWN             = 8
  }



  /// <summary>
  /// OK is 0 and every failure kind is non-zero, so a result can be tested against OK alone.
  /// </summary>
  public enum E_ACTIONRESULT : int
  { 
     OK                            = 0,
     CPEERROR                      = 1,
     CLIENTERROR                   = 2,
     EXPECTEDVALUENOTFOUND         = 3,
     WEBEXCEPTIONNOSOAPFAULTPACKET = 4,
     PROTOCOLVIOLATIONEXEPTION     = 5,
     INVALIDOPERATIONEXEPTION      = 6,
     AUTHORIZATION_ERROR           = 7,
     CLIENTEXCEPTION               = 8,
     USERBREAK                     = 9
  }



  public enum E_CONNECTION_TRIGGER : int
  { 
     ONDEMAND  = 0,
     ALWAYSON  = 1,
     MANUAL    = 2 
  }

  
  
  public enum E_CONNECTION_STATUS : int
  { 
     UNCONFIGURED        = 0,
     CONNECTING          = 1,
     AUTHENTICATING      = 2,
     CONNECTED           = 3,
     PENDING_DISCONNECTED= 4,
     DISCONNECTING       = 5,
     DISCONNECTED        = 6,
     UNKNOWN             = 7
  }
  


  
  /// <summary>
  /// ERROR_NONE is 0, and ERROR_UNKNOWN, 22, is the last value.
  /// </summary>
  public enum E_PPP_LAST_CONNECTION_ERROR : int
  { 
    ERROR_NONE                          = 0,
    ERROR_ISP_TIME_OUT                  = 1, 
    ERROR_COMMAND_ABORTED               = 2, 
    ERROR_NOT_ENABLED_FOR_INTERNET      = 3, 
    ERROR_BAD_PHONE_NUMBER              = 4,
    ERROR_USER_DISCONNECT               = 5, 
    ERROR_ISP_DISCONNECT                = 6, 
    ERROR_IDLE_DISCONNECT               = 7, 
    ERROR_FORCED_DISCONNECT             = 8, 
    ERROR_SERVER_OUT_OF_RESOURCES       = 9,
    ERROR_RESTRICTED_LOGON_HOURS        = 10,
    ERROR_ACCOUNT_DISABLED              = 11, 
    ERROR_ACCOUNT_EXPIRED               = 12, 
    ERROR_PASSWORD_EXPIRED              = 13,
    ERROR_AUTHENTICATION_FAILURE        = 14, 
    ERROR_NO_DIALTONE                   = 15, 
    ERROR_NO_CARRIER                    = 16, 
    ERROR_NO_ANSWER                     = 17,
    ERROR_LINE_BUSY                     = 18, 
    ERROR_UNSUPPORTED_BITSPERSECOND     = 19, 
    ERROR_TOO_MANY_LINE_ERRORS          = 20, 
    ERROR_IP_CONFIGURATION              = 21,
    ERROR_UNKNOWN                       = 22,
  } 



  /// <summary>
  /// Each value is a distinct power of two, so actions can be combined with bitwise OR and tested
  /// with AND; for example, SET_SSID | SET_SECURITYKEYS is 2 + 8 = 10. NOTHING is 1, not 0, so it
  /// is itself a set bit.
  /// </summary>
  public enum E_TRT_CONFIG_ACTIONS : int
  { 
    NOTHING                   = 1,
    SET_SSID                  = 2,
    SET_BEACONTYPE            = 4,
    SET_SECURITYKEYS          = 8,
    SET_BEACONADVERTISEMENT   = 16,
    SET_ENABLE                = 32,
    START_END_CONFIGURATION   = 64
  }



  public enum E_WLAN_BEACON_TYPE : int
  { 
    NONE       = 0,
    BASIC      = 1,
    WPA        = 2,
    WPA2_11i   = 3,
    WPAand11i  = 4,
    UNKNOWN    = 5
  }
  public enum MTOCFG_ROUTERTYP : int
  {
    UNKNOWN = 0
  }
#endregion TOTR64_Router_Methods
}
