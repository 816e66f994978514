/*
 * STAND-IN for the hidden string table of the original program, which is not in this repository.
 * Nothing is decoded here: ak(n) returns a placeholder that names n. It is never empty and holds no
 * braces, so it matches no page text and is safe as a String.Format format.
 */
namespace App.Discovery
{
    internal sealed class EmbeddedResources
    {
        public static string ak(int n)
        {
            return "<hidden string " + n + ">";
        }
    }
}
