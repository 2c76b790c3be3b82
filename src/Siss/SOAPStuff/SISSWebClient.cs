/*
 * WebClient that puts a fixed timeout on every request it creates.
 */
using System;
using System.Net;

namespace SignHelper.Siss
{
    public class SISSWebClient : WebClient
    {
        private int _timeout { get; set; } 

        public SISSWebClient(int timeoutInSeconds)
        {
            // Seconds become the milliseconds that WebRequest.Timeout expects: 30 gives 30000.
            _timeout = timeoutInSeconds * 1000;
        }

        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest w = base.GetWebRequest(uri);
            w.Timeout = _timeout;
            return w;
        }
        
    }
}
