/*
 * Holds the current wireless channel and the allowed channels as text, plus the TR-64 error
 * fields. The allowed list is a comma-separated set of ranges: "1-8,10-12" means channels 1 to 8
 * and 10 to 12, eleven in all. A caller checking a channel must therefore parse every range, not
 * just the first and last number.
 */
using System;

namespace Fendavel.RtrAgent
{
	/// <summary>
	/// Container for GetData
	/// </summary>
	public sealed class TWLANGetChannelInfoResult : IDisposable
	{
		/// <summary>
		/// Aktueller Channel des WLAN Interfaces
		/// </summary>
		public uint			m_uiNewChannel						= 0;
		/// <summary>
		/// Mögliche Kanäle des WLAN-Interfaces Liste aller gültigen Channel in der Form
		/// x-y(,z-a) -> Format des Strings ist damit undefiniert
		/// Beispiel<i>"1-11"</i>, <i>"1-8,10-12"</i>
		/// </summary>
		public string		m_strNewPossibleChannels			= "";
		/// <summary>
		/// Errorcode as defined in tr64
		/// </summary>
		public uint				 m_ulTR64Errorcode			= 0;
		/// <summary>
		/// Textual description of the error from tr64 (if any)
		/// </summary>
		public string				 m_strTR64Errordescription	= "";
		/// <summary>
		/// Servicename.actionname
		/// </summary>
		public string				 m_strServiceMethod			= "";
		/// <summary>
		/// Result of the called method
		/// </summary>
		public	E_ACTIONRESULT			m_eResult					= E_ACTIONRESULT.OK;
		/// <summary>
		/// Channel 0 and an empty list mark an instance that was never filled.
		/// </summary>
		public	TWLANGetChannelInfoResult()		{}

		private void ReleaseResources()
		{}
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
