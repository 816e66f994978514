/*
 * Sends diagnostic messages to System.Diagnostics.Trace, but only while the static TraceOn switch
 * is true; it starts false.
 */
using System.Diagnostics;

namespace Fendavel.RtrAgent
{
    # region HelperClass
    public sealed class Ouput 
    {
        public static bool TraceOn = false ; // Default niemals ouputten
		
        public static void WriteLine(string message)
        {
            if(true == TraceOn)
                Trace.WriteLine (message) ;
        }
    }
	
    # endregion  HelClass
}
