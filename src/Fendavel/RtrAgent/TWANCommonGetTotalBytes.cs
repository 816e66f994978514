/*
 * Holds the sent and received byte totals from a WANCommonInterfaceConfig call plus the TR-64
 * error fields. Each counter is an unsigned 32-bit value capped at 4294967295, just under 4 GiB. A
 * difference between two readings therefore needs unchecked uint arithmetic to survive a wrap; for
 * example, 10 minus 4294967290 gives 16.
 */
using System;

namespace Fendavel.RtrAgent
{
	/// <summary>
	/// Container for result of WANCommonInterfaceConfig.GetTotalBytesSent
	/// </summary>
	public sealed class TWANCommonGetTotalBytes : IDisposable
	{
		/// <summary>
		/// Total number of bytes sent since last reset
		/// </summary>
		public uint			m_uiNewTotalBytesSent				= 0;
		/// <summary>
		/// Total number of bytes received since last reset
		/// </summary>
		public uint			m_uiNewTotalBytesReceived			= 0;
		/// <summary>
		/// Errorcode as defined in tr64
		/// </summary>
		public uint			m_ulTR64Errorcode					= 0;
		/// <summary>
		/// Textual description of the error from tr64 (if any)
		/// </summary>
		public string		m_strTR64Errordescription			= "";
		/// <summary>
		/// Servicename.actionname
		/// </summary>
		public string		m_strServiceMethod					= "";
		/// <summary>
		/// Result of the called method
		/// </summary>
		public	E_ACTIONRESULT	m_eResult						= E_ACTIONRESULT.OK;
		/// <summary>
		/// Counters start at zero and the result at OK until a caller fills them.
		/// </summary>
		public	TWANCommonGetTotalBytes()		{}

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
