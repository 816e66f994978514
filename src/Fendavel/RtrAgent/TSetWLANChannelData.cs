/*
 * Carries the input for setting the wireless channel, a channel number and a router password, with
 * an empty dispose step.
 */
using System;

namespace Fendavel.RtrAgent
{
    /// <summary>
    /// Container for GetData
    /// </summary>
    public sealed class TSetWLANChannelData : IDisposable
    {
        /// <summary>
        /// Kanal des WLAN-Interfaces
        /// </summary>
		public uint   m_uiChannel       = 0;
		/// <summary>
		/// Starts as string.Empty rather than null, so a length test needs no null check.
		/// </summary>
		public string m_strRouterpwd    = string.Empty;

		public TSetWLANChannelData()
        {}

		private void ReleaseResources()
        {}

		protected void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
				ReleaseResources();
            }
        }
        public void Dispose()
        {
            //Dispose aufrufen
            Dispose(true);

            //Diese Objekt Instanz aus der Finalisierungsqueue entfernen
            System.GC.SuppressFinalize(this);
        }
    }
}
