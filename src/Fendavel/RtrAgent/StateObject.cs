/*
 * Holds one socket's receive state: the socket, a buffer sized from BufferSize (1024) at
 * construction, and the text gathered so far.
 */
using System.Net.Sockets;
using System.Text;

namespace Fendavel.RtrAgent
{
  public sealed class StateObject
  {
    public Socket workSocket;
    public byte[] buffer;
    public StringBuilder ReceivedText;
    public int BufferSize = 1024;

    public StateObject()
    {
      workSocket = null;
      buffer = new byte[BufferSize];
      ReceivedText = new StringBuilder();
    }
  }
}
