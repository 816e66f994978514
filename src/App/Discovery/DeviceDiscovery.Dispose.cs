/*
 * The disposing part of DeviceDiscovery: releases the SSDPDiscover it holds, if any, and marks the
 * instance as disposed.
 */
namespace App.Discovery
{
    internal sealed partial class DeviceDiscovery
    {
        protected void Dispose(bool disposing)
        {
            if (disposing && null != this.Discovery)
                this.Discovery.Dispose();
            this.IsDisposed = true;
        }
    }
}
