/*
 * Pairs a model name string with a MTOCFG_ROUTERTYP value; the parameterless constructor leaves
 * both fields at their defaults.
 */
namespace Fendavel.RtrAgent
{
	public sealed class TR64ModelNameListEntry
	{
		public string			m_strModelName;
		public MTOCFG_ROUTERTYP m_eRouterTyp;

		public TR64ModelNameListEntry(string strModelName, MTOCFG_ROUTERTYP eRouterTyp)
		{
			this.m_strModelName = strModelName;
			this.m_eRouterTyp = eRouterTyp; 
		}

		public TR64ModelNameListEntry()
		{
		}
	}
}
