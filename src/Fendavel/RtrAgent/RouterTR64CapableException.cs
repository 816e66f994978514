using System;

namespace Fendavel.RtrAgent
{
    public sealed class RouterTR64CapableException : Exception, IDisposable
    {
        public RouterTR64CapableException(string str) : base(str)
        {
        } // RouterTR64CapableException

        void ReleaseUnManagedResources()
        {
        } // ReleaseUnManagedResources

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Release the managed resources you added in
                // this derived class here.				
                ReleaseUnManagedResources();
            }
        } // Dispose

        public void Dispose()
        {
            // Object being disposed by the developer, so dispose both unmanaged and 
            // managed resources.
            Dispose(true);
            // Tell the CLR to not to finalize this object because 
            // all the resources taken care of here
            GC.SuppressFinalize(this);
        } // Dispose	
    } // sealed class RouterTR64CapableException : Exception, IDisposable
}
