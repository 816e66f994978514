/*
 * Holds what a DeviceInfo.GetInfo call returns: manufacturer name and OUI, model name, a router
 * type enum, description, serial number, firmware, hardware and TR-64 spec versions, provisioning
 * code and uptime, together with the shared error fields. m_eRouterType starts at UNKNOWN
 * independently of m_eResult, which starts at OK, so a successful result does not by itself mean
 * the type was recognised. Uptime is an unsigned 32-bit count of seconds, which reaches 4294967295
 * after about 136 years.
 */
using System;

namespace Fendavel.RtrAgent
{
	/// <summary>
	/// Container result of DeviceInfo.GetInfo
	/// </summary>
	public sealed class TDeviceInfoGetInfoResult : IDisposable
	{
		/// <summary>
		/// Name of the manufacturer e.g. <i>"AVM plc"</i>
		/// </summary>
		public	string					m_ManufacturerName					= "";
		/// <summary>
		/// OUI of the manufacturer e.g. <i>"00040E"</i>
		/// </summary>
		public	string					m_ManufacturerOUI					= "";
	
		/// <summary>
		/// Modelname of the device e.g. <i>"FRITZ!Box Fon WLAN 7170"</i>
		/// </summary>
		public	string					m_ModelName							= "";
		/// <summary>
		/// Routertype e.g. <i>Fritz. Box Fon WLAN 7170</i>
		/// </summary>
		public	MTOCFG_ROUTERTYP		m_eRouterType						= MTOCFG_ROUTERTYP.UNKNOWN;
		/// <summary>
		/// Textual description e.g. <i>"FRITZ!Box Fon WLAN 7170"</i>
		/// </summary>
		public	string					m_Description						= "";
	
		/// <summary>
		/// Serialnumber of the device
		/// </summary>
		public	string					m_SerialNumber						= "";
		/// <summary>
		/// Firmware version of the device e.g. <i>"35.4.7.2"</i>
		/// </summary>
		public	string					m_Firmware							= "";
		/// <summary>
		/// Hardware version of the device e.g. <i>"2.0"</i>
		/// </summary>
		public	string					m_HardwareVersion					= "";
		/// <summary>
		/// TR-64 specification version e.g. <i>"1.0"</i>, <i>"1.0.1"</i>
		/// </summary>
		public	string					m_SpecVersion						= "";
		/// <summary>
		/// Provisioning code of the device
		/// </summary>
		public	string					m_ProvisioningCode					= "";
	
		/// <summary>
		/// Uptime in seconds
		/// </summary>
		public	uint					m_UpTime							= 0;

		/// <summary>
		/// Errorcode as defined in tr64
		/// </summary>
		public	uint					m_ulTR64Errorcode					= 0;
		/// <summary>
		/// Textual description of the error from tr64 (if any)
		/// </summary>
		public	string					m_strTR64Errordescription			= "";
		/// <summary>
		/// Servicename.actionname
		/// </summary>
		public	string					m_strServiceMethod					= "";
		/// <summary>
		/// Result of the called method
		/// </summary>
		public	E_ACTIONRESULT			m_eResult							= E_ACTIONRESULT.OK;
		/// <summary>
		/// Nothing is read from the device here; all values come from the initializers.
		/// </summary>
		public	TDeviceInfoGetInfoResult()					{}

		private void ReleaseResources()
		{}
		protected void Dispose(bool bDisposing)
		{
			if(bDisposing)
			{
				ReleaseResources();
			}
		}
		/// <summary>
		/// Disposal clears no field, so results stay readable afterwards.
		/// </summary>
		public void Dispose()
		{
			//Call the protected dispose
			Dispose(true);

			//Take us out of the finalization queue
			System.GC.SuppressFinalize(this);
		}
	}
}
