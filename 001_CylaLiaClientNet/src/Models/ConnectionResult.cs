/*
 * Carries an HTTP status code, optional response text and a header map. Headers is created empty
 * on its first read, so it never returns null and callers add entries straight to it.
 */
using System.Net;

namespace CylaLia.Client.Net.Models
{
    public class ConnectionResult
    {
        private Dictionary<string, string>? _headers = null;
        public HttpStatusCode StatusCode { get; set; }
        public string? ResponseContent { get; set; }
        public Dictionary<string, string> Headers
        {
            get
            {
                if (_headers is null)
                {
                    _headers = new Dictionary<string, string>();
                }
                return _headers;
            }
        }
    }
}
