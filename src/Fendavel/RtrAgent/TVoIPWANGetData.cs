/*
 * Carries the result of a VoIP and WAN query as public fields: a main number and two alternative
 * numbers for each of three phone jacks, the jack count, the registration error text, the external
 * MAC and IP, the stream rates, the user name, the DNS servers, the connection status, trigger and
 * last error, and the shared TR-64 error fields. Every string starts empty rather than null.
 * m_NotVoIPEntries starts null, so callers must test that list before iterating it.
 */
using System;
using System.Collections;

namespace Fendavel.RtrAgent
{
	/// <summary>
	/// Container for GetData
	/// </summary>
	public sealed class TVoIPWANGetData : IDisposable
	{
		/// <summary>
		/// Voip Nummer für die 1.Telefonbuchse
		/// </summary>
		public string	m_PrioNumberPJ0			= "";
		/// <summary>
		/// Alternative Nummer 1 für die 1.Telefonbuchse
		/// </summary>
		public string	m_AlternativeN1PJ0			= "";
		/// <summary>
		/// Alternative Nummer 2 für die 1.Telefonbuchse
		/// </summary>
		public string	m_AlternativeN2PJ0			= "";

		/// <summary>
		/// Voip Nummer für die 2.Telefonbuchse
		/// </summary>
		public string	m_PrioNumberPJ1			= "";
		/// <summary>
		/// Alternative Nummer 1 für die 2.Telefonbuchse
		/// </summary>
		public string	m_AlternativeN1PJ1			= "";
		/// <summary>
		/// Alternative Nummer 2 für die 2.Telefonbuchse
		/// </summary>
		public string	m_AlternativeN2PJ1			= "";

		/// <summary>
		/// Voip Nummer für die 3.Telefonbuchse
		/// </summary>
		public string	m_PrioNumberPJ2			= "";
		/// <summary>
		/// Alternative Nummer 1 für die 3.Telefonbuchse
		/// </summary>
		public string	m_AlternativeN1PJ2			= "";
		/// <summary>
		/// Alternative Nummer 2 für die 3.Telefonbuchse
		/// </summary>
		public string	m_AlternativeN2PJ2			= "";

		/// <summary>
		/// Anzahl der Telefonbuchsen des Gerätes
		/// </summary>
		public int	m_NumberOfPhoneJacks		= 0;

		/// <summary>
		/// Liste der alternativen Nummern (sind immer alternativ, egal an welcher PJ)
		/// Wird nur gefüllt, wenn es auch alternative Nummern gibt.
		/// </summary>
		public ArrayList m_NotVoIPEntries = null;

		/// <summary>
		/// Enthält die Beschreibung des Fehlers bei der Anmeldung oder z.B. Texte wie "No link to SIP provider", "Registration not allowed", ...
		/// </summary>
		public string 		m_LastAuthErrorInfo 		= "";
        /// <summary>
        /// MAC-Adresse des externen Interfaces
        /// </summary>
        public string       m_extMACAddress = "";
        /// <summary>
        /// Externe IP-Adresse
        /// </summary>
        public string		m_ExternIP							= "";
		/// <summary>
		/// the upstream value of the connection
		/// </summary>
		public uint		m_Upstream							= 0;
		/// <summary>
		/// the downstream value of the connection
		/// </summary>
		public uint		m_Downstream						= 0;
		/// <summary>
		/// the username authenticated with the server
		/// </summary>
		public string		m_UserName							= "";
		/// <summary>
		/// IP-Addresses of the DNS eg. "192.168.0.1"
		/// </summary>
		public string		m_DNSServers						= "";
		/// <summary>
		/// Status of the connection
		/// </summary>
		public E_CONNECTION_STATUS		m_CONNECTION_STATUS	= E_CONNECTION_STATUS.UNCONFIGURED;
		/// <summary>
		/// Trigger/mode of the connection
		/// </summary>
		public E_CONNECTION_TRIGGER		m_ConnectionTrigger	= E_CONNECTION_TRIGGER.ONDEMAND;
		/// <summary>
		/// Reason why last connect attempt was aborted
		/// </summary>
		public E_PPP_LAST_CONNECTION_ERROR m_LastConnetionError	= E_PPP_LAST_CONNECTION_ERROR.ERROR_NONE	;
		/// <summary>
		/// Errorcode as defined in tr64
		/// </summary>
		public uint					 m_ulTR64Errorcode			= 0;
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
		/// Adds nothing to the field initializers, so an unfilled instance reports
		/// E_ACTIONRESULT.OK, error code 0, status UNCONFIGURED and trigger ONDEMAND; m_eResult
		/// alone cannot tell it apart from a successful call.
		/// </summary>
		public	TVoIPWANGetData()			{}

		/// <summary>
		/// Empty because every field is a managed string, number, enum or list that needs no
		/// explicit release.
		/// </summary>
		private void ReleaseResources()
		{}
		/// <summary>
		/// The flag is marshalled as a one-byte boolean when called from native code. With false
		/// nothing runs, and with true only the empty release step runs.
		/// </summary>
		protected void Dispose(bool bDisposing)
		{
			if(bDisposing)
			{
				ReleaseResources();
			}
		}
		/// <summary>
		/// A second call repeats the same no-op work. Field values are not cleared and stay
		/// readable after disposal.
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
