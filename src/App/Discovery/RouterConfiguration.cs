/*
 * Holds one router's configuration, identified by a MacAddress passed to DeviceContext: WLAN and
 * channel settings, SSID, passphrase, security key, firmware and label, and a link to its
 * RouterContext. A new instance starts unconfigured, with WLAN off and RouterType UNKNOWN.
 */
using Fendavel.RtrAgent;

namespace App.Discovery
{
  internal sealed class RouterConfiguration : DeviceContext
  {
    public RouterContext Parent;
    public TWLANTransferConfigData TransferConfig;
    public string Name;
    public bool IsConfigured;
    public bool IsWlanEnabled;
    public TSetWLANChannelData ChannelData;
    public MTOCFG_ROUTERTYP RouterType;
    public string Ssid;
    public string Passphrase;
    public string SecurityKey;
    public string Firmware;
    public string Label;

    public RouterConfiguration(MacAddress macAddress) : base(macAddress)
    {
      Parent = null;
      TransferConfig = null;
      Name = null;
      IsConfigured = false;
      IsWlanEnabled = false;
      RouterType = MTOCFG_ROUTERTYP.UNKNOWN;
    }
  }
}
