using System;
using System.IO;
using System.Text;
using System.Net;
using System.Threading;

namespace Fendavel.RtrAgent
{
    // class to maintain all necessary asynchronous for writing content
    public sealed class ResponseState
    {
        public StringBuilder ResponseData;
        public byte[] bufferRead;
        public WebRequest request;
        public WebResponse response;
        public Stream responseStream;
        public Exception eException;
        // signalled when this request's response has been read or has failed
        public ManualResetEvent allDone;

        // maximum bytes
        private static int BUFFER_SIZE = 1024;

        public ResponseState()
        {
            eException = null;
            bufferRead = new byte[BUFFER_SIZE];
            ResponseData = new StringBuilder("") ;
            request = null;
            responseStream = null;
            allDone = new ManualResetEvent(false);
        } // ResponseState	
    }
}
