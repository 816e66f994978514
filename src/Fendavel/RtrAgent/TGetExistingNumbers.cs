/*
 * Returns the numbers already set up on the device in two lists, those bound to VoIP and those
 * not, together with the TR-64 error code and text, the service action name, and a result that
 * starts at OK. Both lists start null, so an unfilled instance must be null-checked before
 * iteration.
 */
namespace Fendavel.RtrAgent
{
	using System;
	using System.Collections;

	/// <summary>
	/// Container for GetData
	/// </summary>
	public sealed class TGetExistingNumbers : IDisposable
	{
		/// <summary>
		/// Liste der nicht an VoIP gebundenen Nummern
		/// </summary>
		public ArrayList m_NotVoIPEntries = null;
		/// <summary>
		/// List of the numbers that are bound to VoIP
		/// </summary>
		public ArrayList m_VoIPEntries = null;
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
		/// Fields keep their initializer values until a caller fills them.
		/// </summary>
		public	TGetExistingNumbers()	{}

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
