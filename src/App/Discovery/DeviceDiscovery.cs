/*
 * Extends the per-device state with the owning agent, a table of router configurations keyed by
 * MAC address, a dial worker created around this instance, and a static gate shared by all
 * instances.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace App.Discovery
{
    using Fendavel.RtrAgent;
    using System;
    using System.Collections.Generic;
    using System.Net.Sockets;
    using System.Threading;

    internal sealed partial class DeviceDiscovery : DeviceContext, IDisposable
    {
        public TRtrAgent Agent;
        protected SSDPDiscover Discovery;
        protected Dictionary<MacAddress, RouterConfiguration> Devices = new Dictionary<MacAddress, RouterConfiguration>();
        /// <summary>
        /// Created signalled, so the first wait passes at once; each pass resets it until Set is
        /// called again.
        /// </summary>
        protected static AutoResetEvent Gate = new AutoResetEvent(true);
        protected DialWorker Scanner;
        protected bool IsDisposed = false;
        protected SynchronizationContext Context;
        protected ManualResetEvent StopEvent;
        protected bool IsInitialized;

        public DeviceDiscovery(TRtrAgent agent) : base(new MacAddress(string.Empty))
        {
            this.Discovery = null;
            this.Scanner = new DialWorker(this);
            this.StopEvent = new ManualResetEvent(false);
            this.Scanner.SetDoneEvent(this.StopEvent);
            this.Agent = agent;
            this.IsInitialized = false;
            this.IsDisposed = false;
        }

        /// <summary>
        /// Runs the disposing overload first, then removes the object from the finalization queue.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
