/*
 * Keeps the state of one discovered device: its MAC, host, location, port, timeout, token, attempt
 * count, worker thread and a start signal.
 */
namespace App.Discovery
{
    using Fendavel.RtrAgent;
    using System.Net.Sockets;
    using System.Threading;

    internal class DeviceContext
    {
        public bool IsStarted;
        public AutoResetEvent ReadySignal;
        public int Attempts;
        public MacAddress Mac;
        public string Host;
        public string Location;
        public Thread Worker;
        public int Port;
        public int Timeout;
        public string Token;

        /// <summary>
        /// Only the MAC comes from the caller. The signal starts unset, and host, port and the
        /// other fields stay null or zero.
        /// </summary>
        public DeviceContext(MacAddress mac)
        {
            this.IsStarted = false;
            this.ReadySignal = new AutoResetEvent(false);
            this.Attempts = 0;
            this.Worker = null;
            this.Mac = mac;
        }
    }
}
