/*
 * Builds a single HttpClient the first time the HttpClient property is read, using a sockets
 * handler from GetMessageHandler. Every later read returns that same client.
 */
using System.Net.Http;

namespace CylaLia.Client.Net.Models
{
    public class DevHttpsConnectionHelper
    {
        public DevHttpsConnectionHelper()
        {
            // Lazy in its default mode creates the client once, even if several threads read it at
            // the same time.
            LazyHttpClient = new Lazy<HttpClient>(() => new HttpClient(GetMessageHandler()));
        }

        private Lazy<HttpClient> LazyHttpClient;

        public HttpClient HttpClient { get => LazyHttpClient.Value; }

        public HttpMessageHandler GetMessageHandler()
        {
            // Each call returns a new handler. Only certificates without policy errors are
            // accepted, pooled connections are replaced after two minutes, and a connect attempt
            // fails after thirty seconds.
            return new SocketsHttpHandler
            {
                SslOptions = new System.Net.Security.SslClientAuthenticationOptions()
                {
                    RemoteCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) =>
                    {
                        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                    }
                },
                PooledConnectionLifetime = TimeSpan.FromMinutes(2),
                KeepAlivePingDelay = TimeSpan.FromSeconds(15),
                ConnectTimeout = TimeSpan.FromSeconds(30)
            };
        }
    }
}
