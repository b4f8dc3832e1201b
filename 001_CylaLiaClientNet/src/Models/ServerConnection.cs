/*
 * Wraps the HTTP calls the client makes to a server whose base address is read from the app
 * settings on each use. Most requests build a fresh dictionary of custom headers from the shared
 * ServerConnectionHeaders singleton and then block on the send task, with a per-call
 * CancellationTokenSource setting the time limit because the constructor sets the HttpClient
 * timeout to infinite. In ConnectionResult methods, send failures and responses flagged with the
 * SAPConnectionError reason or 403 are reported through ExceptionManager and become an empty 500
 * result, while other responses are copied by ReadResponse; the string-returning request methods
 * give back an empty string instead. The HttpClient is static, so it and any Authorization header
 * Identify puts on it are shared by every instance. GetServerInfo, GetIsMultiTenant and
 * GetWMSSettings log errors and fall back to default values instead.
 */
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Exceptions;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.UI;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.ViewModels.Details;
using NLog;
using Splat;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace CylaLia.Client.Net.Models
{
    /// <summary>
    /// Instances differ only in RequestTimeout; the client, the cached hardware ID and the device
    /// name are static and shared by all of them.
    /// </summary>
    public class ServerConnection
    {
        private static NLog.Logger log = LogManager.GetLogger("ServerConnection");
        /// <summary>
        /// Shared by all instances and replaced by each constructor call, so the client from the
        /// most recently built DevHttpsConnectionHelper serves every instance.
        /// </summary>
        protected static HttpClient _client;
        /// <summary>
        /// Default per-request limit of 60 s for the methods that take no explicit timeout;
        /// SetTimeOut overwrites it for this instance only.
        /// </summary>
        private TimeSpan RequestTimeout = TimeSpan.FromMilliseconds(60000);
        /// <summary>
        /// Filled lazily by SetTerminalID and reused for the rest of the process; an empty value
        /// means the device ID has not been fetched yet.
        /// </summary>
        private static string hardwareID = string.Empty;
        /// <summary>
        /// Computed once, when the type is first initialised.
        /// </summary>
        private static string deviceName = HardwareKey.GetTerminalName();

        public ServerConnection()
        {
            DevHttpsConnectionHelper helper = new DevHttpsConnectionHelper();

            _client = helper.HttpClient;
            // The client's own timeout is disabled so that the CancellationTokenSource each method
            // creates is the only limit; otherwise the default client timeout could end a request
            // before RequestTimeout does.
            _client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
        }

        public string ServerAddress
        {
            get
            {
                // Read from settings on every access, so a changed address applies to the next
                // request without recreating this object.
                return SettingsManager.GetConfigAppSettingsValue("serverAddress");
            }
        }

        public void SetTimeOut(int timeOutSecond)
        {
            // For example SetTimeOut(120) lets later calls that use RequestTimeout wait up to two
            // minutes.
            RequestTimeout = TimeSpan.FromSeconds(timeOutSecond);
        }

        /// <summary>
        /// Get request
        /// </summary>
        public virtual ConnectionResult Get(string url, int timeoutInSec = -1)
        {
            var serverUri = new Uri(ServerAddress);
            url = url.TrimEnd('&');
            var uri = new Uri(serverUri, url);

            var headers = new Dictionary<string, string>();

            // Full header set: token, both user names, IPv4 address, client type, scanner
            // characters and terminal ID; each setter uses Dictionary.Add, so calling one twice on
            // the same dictionary would throw.
            SetTokenHeader(headers);
            SetUserNameHeader(headers);
            SetAddressIPv4Header(headers);
            SetClientTypeHeader(headers);
            SetScannerSettings(headers);
            SetTerminalID(headers);

            var response = new HttpResponseMessage();

            try
            {
                TimeSpan _timeout = RequestTimeout;

                // -1 means use RequestTimeout; for example Get(url, 5) cancels after 5 s, while
                // Get(url) waits 60 s unless SetTimeOut changed it.
                if (timeoutInSec != -1)
                {
                    _timeout = TimeSpan.FromSeconds(timeoutInSec);
                }

                var httpRequestMessage = CreateRequestMessage(HttpMethod.Get, uri.ToString(), headers);
                using (var tokenSource = new CancellationTokenSource(_timeout))
                {
                    // Blocks on the task; a timeout cancels the token and surfaces as an
                    // AggregateException that the catch below handles.
                    response = _client.SendAsync(httpRequestMessage, tokenSource.Token).Result;
                }
            }
            catch (Exception e)
            {
                // For the printer-name lookup and for logout, a failed send is not reported to the
                // user; the blank HttpResponseMessage created before the try is read and returned
                // instead.
                if (url.Equals("api/Printer/getallprintername", StringComparison.InvariantCultureIgnoreCase))
                    return ReadResponse(response);
                if (url.Equals("api/Identity/Logout", StringComparison.InvariantCultureIgnoreCase))
                    return ReadResponse(response);

                // Any other send failure is reported under the ErrorConnection key, and the caller
                // gets status 500 with empty content.
                ExceptionManager.Manager.CatchException(new Exception("ErrorConnection"), e);
                return CreateEmptyInternalServerResult();
            }

            // Only the SAPConnectionError reason phrase or 403 is intercepted; other failing
            // statuses such as 404 go through ReadResponse unchanged so callers can inspect them.
            if (!response.IsSuccessStatusCode)
            {
                if (response.ReasonPhrase.Equals("SAPConnectionError", StringComparison.InvariantCultureIgnoreCase) || response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    ExceptionManager.Manager.CatchException(new Exception("ErrorConnection"), new Exception("SAPConnectionError"));
                    return CreateEmptyInternalServerResult();
                }
            }
            return ReadResponse(response);
        }

        internal void LogOut()
        {
            // Sends nothing when there is no session token; failures of the logout call are not
            // shown, because Get has a special case for this url.
            if (!string.IsNullOrEmpty(ServerConnectionHeaders.Instance.Token))
                Get("api/Identity/Logout", -1);
        }

        public virtual ServerInfo GetServerInfo()
        {
            // Sends no token or user headers; an empty address is reported through ErrorMsg
            // instead of an exception.
            var serverAddress = ServerAddress;

            if (string.IsNullOrEmpty(serverAddress))
                return new ServerInfo() { ErrorMsg = "Server address empty" };

            var uri = new Uri(new Uri(serverAddress), "Api/info");

            var headers = new Dictionary<string, string>();
            SetAddressIPv4Header(headers);
            SetClientTypeHeader(headers);
            SetScannerSettings(headers);

            var response = new HttpResponseMessage();
            var response_content = string.Empty;
            ServerInfo serverInfo = null;
            try
            {

                // Fixed 15 s limit, independent of RequestTimeout.
                var _timeout = TimeSpan.FromSeconds(15);

                var httpRequestMessage = CreateRequestMessage(HttpMethod.Get, uri.ToString(), headers);
                using (var tokenSource = new CancellationTokenSource(_timeout))
                {
                    response = _client.SendAsync(httpRequestMessage, tokenSource.Token).Result;
                }

                response_content = response.Content.ReadAsStringAsync().Result;
                // A JSON body of null deserialises to null and is replaced by an empty ServerInfo
                // below.
                serverInfo = JsonSerializer.Deserialize<ServerInfo>(response_content);
            }
            catch (Exception ex)
            {
                log.Error(ex, ex.Message);
                // When the body was read but could not be parsed, the raw body text becomes
                // ErrorMsg, so a server error page is passed on in place of the JSON exception
                // text.
                if (!string.IsNullOrEmpty(response_content))
                {
                    log.Error(string.Format("ServerResponse: {0}", response_content));
                    return new ServerInfo { ErrorMsg = response_content }; ;
                }
                return new ServerInfo { ErrorMsg = ex.Message };
            }
            if (serverInfo == null)
            {
                serverInfo = new ServerInfo();
            }

            return serverInfo;
        }
        /// <summary>
        /// Action Get
        /// </summary>
        public virtual string Get(string url, ActionDescription action)
        {
            var serverUri = new Uri(ServerAddress);
            // Builds the query from parameters of type uri in their declared order, for example
            // "api/items" with code "A 1" and qty "2" becomes "api/items?code=A+1&qty=2", and
            // "api/items?site=3" becomes "api/items?site=3&code=A+1&qty=2".
            string _Url = action.Url.TrimEnd('&');

            if ((action.Parameters != null) && (action.Parameters.Length > 0))
            {
                // Parameters of other types, such as content, are skipped here; the counter i only
                // decides whether an ampersand goes before each pair.
                if (action.Parameters.Where(pp => pp.Type.Equals("uri", StringComparison.InvariantCultureIgnoreCase)).Count() > 0)
                {
                    _Url += _Url.Contains('?') ? "&" : "?";
                    int i = 0;

                    foreach (var ap in action.Parameters)
                    {
                        if (ap.Type.Equals("uri", StringComparison.InvariantCultureIgnoreCase))
                        {

                            if (i > 0)
                            {
                                _Url += "&";
                            }
                            // Values go through WebUtility.UrlEncode, which turns a space into a
                            // plus sign; names are inserted as they are.
                            _Url += string.Format("{0}={1}", ap.Name, WebUtility.UrlEncode(ap.Value));
                            i++;
                        }
                    }
                }
            }
            var uri = new Uri(serverUri, _Url);

            var headers = new Dictionary<string, string>();

            SetTokenHeader(headers);
            SetUserNameHeader(headers);
            SetAddressIPv4Header(headers);
            SetClientTypeHeader(headers);
            SetScannerSettings(headers);
            // Same header set as the other Get.
            SetTerminalID(headers);

            var response = new HttpResponseMessage();

            try
            {
                var httpRequestMessage = CreateRequestMessage(HttpMethod.Get, uri.ToString(), headers);
                using (var tokenSource = new CancellationTokenSource(RequestTimeout))
                {
                    response = _client.SendAsync(httpRequestMessage, tokenSource.Token).Result;
                }
            }
            catch (Exception e)
            {
                ExceptionManager.Manager.CatchException(new Exception("ErrorConnection"), e);
                return "";
            }

            // A 204 response is mapped to an empty string before any status check.
            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                return "";
            }

            // Failing statuses other than the SAP reason or 403 fall through, and their body text
            // is returned like a success.
            if (!response.IsSuccessStatusCode)
            {
                if (response.ReasonPhrase.Equals("SAPConnectionError", StringComparison.InvariantCultureIgnoreCase) || response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    ExceptionManager.Manager.CatchException(new Exception("ErrorConnection"), new Exception("SAPConnectionError"));
                    return "";
                }
            }

            return response.Content.ReadAsStringAsync().Result;
        }

        public virtual bool GetIsMultiTenant()
        {
            // Returns false when no address is configured, when the request fails, or when the
            // body is not a JSON boolean.
            var serverAddress = SettingsManager.GetConfigAppSettingsValue("serverAddress");
            if (string.IsNullOrEmpty(serverAddress))
            {
                return false;
            }
            var uri = new Uri(new Uri(serverAddress), "api/Identity/checkIsMultiTenant");

            var headers = new Dictionary<string, string>();
            // Sends no token, user or terminal headers.
            SetAddressIPv4Header(headers);
            SetClientTypeHeader(headers);
            SetScannerSettings(headers);

            var response = new HttpResponseMessage();
            string response_content = string.Empty;

            try
            {
                var httpRequestMessage = CreateRequestMessage(HttpMethod.Get, uri.ToString(), headers);
                using (var tokenSource = new CancellationTokenSource(RequestTimeout))
                {
                    response = _client.SendAsync(httpRequestMessage, tokenSource.Token).Result;
                }
                response_content = response.Content.ReadAsStringAsync().Result;

                // Deserialize<bool> accepts only a bare JSON true or false; a quoted "true" or an
                // error page throws and ends in false.
                return JsonSerializer.Deserialize<bool>(response_content);
            }
            catch (Exception ex)
            {
                log.Error(ex, ex.Message);
                if (!string.IsNullOrEmpty(response_content))
                {
                    log.Error(string.Format("ServerResponse: {0}", response_content));
                }
                return false;
            }
        }

        /// <summary>
        /// Sends token and user headers but no terminal headers. The send and the reading and
        /// parsing each run in their own try.
        /// </summary>
        public virtual WMSSettings GetWMSSettings()
        {
            var serverAddress = SettingsManager.GetConfigAppSettingsValue("serverAddress");
            // Resolves Api/GetWMSSettings against the base address the same way as the other
            // calls.
            var uri = new Uri(new Uri(serverAddress), "Api/GetWMSSettings");

            var headers = new Dictionary<string, string>();
            SetTokenHeader(headers);
            SetUserNameHeader(headers);
            SetAddressIPv4Header(headers);
            SetClientTypeHeader(headers);
            SetScannerSettings(headers);

            var response = new HttpResponseMessage();
            try
            {
                var httpRequestMessage = CreateRequestMessage(HttpMethod.Get, uri.ToString(), headers);
                using (var tokenSource = new CancellationTokenSource(RequestTimeout))
                {
                    response = _client.SendAsync(httpRequestMessage, tokenSource.Token).Result;
                }
            }
            catch (Exception e)
            {
                // A send failure is only logged here, not reported through ExceptionManager, and
                // the caller gets default settings.
                log.Error(e, e.Message);

                return new WMSSettings();
            }
            // The status code is not checked: a failing response's body is parsed like any other,
            // and a body that cannot be parsed, or is JSON null, leaves a default WMSSettings.
            WMSSettings wmsSettings = null;
            try
            {
                var response_content = response.Content.ReadAsStringAsync().Result;
                wmsSettings = JsonSerializer.Deserialize<WMSSettings>(response_content);
            }
            catch (Exception e)
            {
                log.Error(e, e.Message);
            }
            if (wmsSettings == null)
            {
                wmsSettings = new WMSSettings();
            }
            return wmsSettings;
        }

        /// <summary>
        /// The scanner prefix, suffix and group separator are sent as their ToString text on every
        /// request that uses this setter, including the calls made without a token.
        /// </summary>
        private void SetScannerSettings(Dictionary<string, string> headers)
        {
            headers.Add("scannerPrefix", ServerConnectionHeaders.Instance.ScannerPrefix.ToString());
            headers.Add("scannerSufix", ServerConnectionHeaders.Instance.ScannerSufix.ToString());
            headers.Add("scannerGroupSeparator", ServerConnectionHeaders.Instance.ScannerGroupSeparator.ToString());
        }

        private void SetClientTypeHeader(Dictionary<string, string> headers)
        {
            headers.Add("clientType", ServerConnectionHeaders.Instance.ClientType.ToString());
        }

        private void SetAddressIPv4Header(Dictionary<string, string> headers)
        {
            headers.Add("addressIPv4", ServerConnectionHeaders.Instance.AddressIPv4);
        }

        private void SetUserNameHeader(Dictionary<string, string> headers)
        {
            // Both the WMS and the SAP user names are sent; both come from the shared header
            // singleton, so they reflect whatever it holds at send time.
            headers.Add("userWMS", ServerConnectionHeaders.Instance.UserNameWMS);
            headers.Add("userSAP", ServerConnectionHeaders.Instance.UserNameSAP);
        }

        private void SetTokenHeader(Dictionary<string, string> headers)
        {
            headers.Add("token", ServerConnectionHeaders.Instance.Token);
        }
        private void SetTerminalID(Dictionary<string, string> headers)
        {
            // The device ID is fetched once per process and cached in the static field; if the
            // service returns an empty value, it is fetched again on the next call.
            if (string.IsNullOrEmpty(hardwareID))
            {
                DeviceUniqueIDService device_uuid = new DeviceUniqueIDService();
                hardwareID = device_uuid.GetDeviceID();
            }

            // The device name was computed from HardwareKey when the type was initialised.
            headers.Add("terminal_ID", hardwareID);
            headers.Add("deviceName", deviceName);

        }

        private ConnectionResult ReadResponse(HttpResponseMessage response)
        {
            // Copies the status, the body text and the response headers; for a header with several
            // values only the first is kept, and content headers such as Content-Type are not
            // copied because only response.Headers is enumerated.
            var result = new ConnectionResult();
            result.StatusCode = response.StatusCode;
            if (response.Content != null)
            {
                result.ResponseContent = response.Content.ReadAsStringAsync().Result;
            }
            foreach (var item in response.Headers)
            {
                result.Headers[item.Key] = item.Value.First();
            }
            return result;
        }

        private ConnectionResult CreateEmptyInternalServerResult()
        {
            // Result handed back for send failures and intercepted SAP or 403 responses: status
            // 500 with empty content, never null.
            return new ConnectionResult() { ResponseContent = string.Empty, StatusCode = System.Net.HttpStatusCode.InternalServerError };
        }

        private HttpRequestMessage CreateRequestMessage(HttpMethod method, string url, Dictionary<string, string> headers = null)
        {
            // Used for GET requests, where headers go on the request itself; POST and PUT put them
            // on the content through AddHeadersToContent instead.
            var httpRequestMessage = new HttpRequestMessage(method, url);

            if (headers != null && headers.Any())
            {
                foreach (var headerItem in headers)
                {
                    // HttpRequestHeaders.Add checks the name and value and throws on a malformed
                    // one; every caller builds the message inside its try, so this ends in the
                    // caller's error path.
                    httpRequestMessage.Headers.Add(headerItem.Key, headerItem.Value);
                }
            }

            return httpRequestMessage;
        }

        public string GetToken() => ServerConnectionHeaders.Instance.Token;

        /// <summary>
        /// Identify user
        /// </summary>
        public virtual async Task<IdentityModel> Identify(Boolean confirmation, string hardwareKey, string terminalName, string wmsUserName, string wmsPassword, string barCode)
        {
            IdentityModel _IdentityModel = null;
            // Posts to api/ConfirmationUser when confirmation is true and to api/Identity
            // otherwise; no token, user or terminal header is sent, and the credentials travel in
            // the Authorization header.
            var serverUri = new Uri(ServerAddress);

            if (confirmation)
            {
                serverUri = new Uri(serverUri, "api/ConfirmationUser");
            }
            else
            {
                serverUri = new Uri(serverUri, "api/Identity");
            }

            var headers = new Dictionary<string, string>();
            SetAddressIPv4Header(headers);
            // Identify is the only request that sends clientVersion.
            SetClientVersion(headers);
            SetScannerSettings(headers);
            SetClientTypeHeader(headers);

            // The seven fields are joined with apostrophes in a fixed order and then
            // Base64-encoded for Basic authentication; for example hardware key K1, terminal T1,
            // server S, database D, user u, password p and barcode b give the text K1'T1'S'D'u'p'b
            // before encoding.
            string creds = Convert.ToBase64String(Encoding.UTF8.GetBytes(hardwareKey + "'" + terminalName + "'" + CompanyManager.Manager.ServerName + "'" + CompanyManager.Manager.DatabaseName + "'" + wmsUserName + "'" + wmsPassword + "'" + barCode));
            // Set on the shared client's default headers, so the header also goes with every later
            // request through that client from any instance, until the next Identify replaces it.
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", creds);
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // The body is the WMS user name labelled application/json, and the custom headers are
            // attached to this content.
            var content = new StringContent(wmsUserName, Encoding.UTF8, "application/json");

            var response = new HttpResponseMessage();

            try
            {
                // Fixed 30 s limit, independent of RequestTimeout.
                var _timeout = TimeSpan.FromSeconds(30);

                AddHeadersToContent(content, headers);
                using (var tokenSource = new CancellationTokenSource(_timeout))
                {

                    response = _client.PostAsync(serverUri, content, tokenSource.Token).Result;
                }

                var response_content = response.Content.ReadAsStringAsync().Result;
                _IdentityModel = JsonSerializer.Deserialize<IdentityModel>(response_content);
            }
            catch (Exception ex)
            {

                // The error text is shown in a message window resolved through Splat's locator;
                // afterwards the method still returns, with an empty IdentityModel.
                IMessage message = Locator.Current.GetService<IMessage>();
                log.Error(ex, ex.Message);
                await message.ShowMessageWindow("Error", ex.Message, "Ok");
            }
            if (_IdentityModel == null)
            {
                _IdentityModel = new IdentityModel();
            }
            return _IdentityModel;
        }

        private void AddHeadersToContent(HttpContent content, Dictionary<string, string> headers)
        {
            // Puts the custom headers on the content; HttpContentHeaders.Add checks names and
            // values and throws on malformed ones, which lands in the caller's try.
            if (headers != null && headers.Any())
            {
                foreach (var headerItem in headers)
                {
                    content.Headers.Add(headerItem.Key, headerItem.Value);
                }
            }
        }

        public virtual ConnectionResult Post(string url, ActionDescription action)
        {
            // The path comes from action.Url with uri parameters appended as in the action-based
            // Get; the body is the first parameter of type content, or an empty string when there
            // is none.
            var serverUri = new Uri(ServerAddress);
            string _Url = action.Url.TrimEnd('&');

            if (action.Parameters.Length != 0)
            {
                if (action.Parameters.Where(pp => pp.Type.Equals("uri", StringComparison.InvariantCultureIgnoreCase)).Count() > 0)
                {
                    _Url += _Url.Contains('?') ? "&" : "?";
                    int i = 0;

                    foreach (var ap in action.Parameters)
                    {
                        if (ap.Type.Equals("uri", StringComparison.InvariantCultureIgnoreCase))
                        {

                            if (i > 0)
                            {
                                _Url += "&";
                            }
                            _Url += string.Format("{0}={1}", ap.Name, WebUtility.UrlEncode(ap.Value));
                            i++;
                        }
                    }
                }
            }

            _Url = _Url.TrimEnd('&');
            var uri = new Uri(serverUri, _Url);

            var headers = new Dictionary<string, string>();

            SetTokenHeader(headers);
            SetUserNameHeader(headers);
            SetAddressIPv4Header(headers);
            SetClientTypeHeader(headers);
            SetScannerSettings(headers);
            SetTerminalID(headers);

            var contentToSend = "";
            // Only the first content parameter counts, and its Value is sent unchanged as the JSON
            // body, so it must already be serialised JSON.
            var content_parameter = action.Parameters.FirstOrDefault(p => p.Type.Equals("content", StringComparison.InvariantCultureIgnoreCase));
            if (content_parameter != null)
            {
                contentToSend = content_parameter.Value;
            }

            HttpContent content = new StringContent(contentToSend, Encoding.UTF8, "application/json");

            var response = new HttpResponseMessage();

            try
            {
                // Headers are attached inside the try, so a malformed header value becomes an
                // ErrorConnection result.
                AddHeadersToContent(content, headers);
                using (var tokenSource = new CancellationTokenSource(RequestTimeout))
                {

                    response = _client.PostAsync(uri, content, tokenSource.Token).Result;
                }
            }
            catch (Exception e)
            {
                ExceptionManager.Manager.CatchException(new Exception("ErrorConnection"), e);
                return CreateEmptyInternalServerResult();
            }


            if (!response.IsSuccessStatusCode)
            {
                if (response.ReasonPhrase.Equals("SAPConnectionError", StringComparison.InvariantCultureIgnoreCase) || response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    ExceptionManager.Manager.CatchException(new Exception("ErrorConnection"), new Exception("SAPConnectionError"));
                    return CreateEmptyInternalServerResult();
                }
            }
            return ReadResponse(response);
        }
        public virtual ConnectionResult Put(string url, ActionDescription action)
        {
            var serverUri = new Uri(ServerAddress);
            // A trailing ampersand and then a trailing question mark are removed before a
            // separator is chosen, so "api/x?" becomes "api/x" and gets a fresh question mark only
            // when uri parameters follow.
            string _Url = action.Url.TrimEnd('&').TrimEnd('?');

            if (action.Parameters.Length != 0)
            {
                if (action.Parameters.Where(pp => pp.Type.Equals("uri", StringComparison.InvariantCultureIgnoreCase)).Count() > 0)
                {
                    if (!_Url.Contains('?'))
                        _Url += "?";
                    else
                        _Url += "&";

                    int i = 0;

                    foreach (var ap in action.Parameters)
                    {
                        if (ap.Type.Equals("uri", StringComparison.InvariantCultureIgnoreCase))
                        {

                            if (i > 0)
                            {
                                _Url += "&";
                            }
                            _Url += string.Format("{0}={1}", ap.Name, WebUtility.UrlEncode(ap.Value));
                            i++;
                        }
                    }
                }
            }

            var uri = new Uri(serverUri, _Url);

            var headers = new Dictionary<string, string>();

            SetTokenHeader(headers);
            SetUserNameHeader(headers);
            SetAddressIPv4Header(headers);
            SetClientTypeHeader(headers);
            SetScannerSettings(headers);
            SetTerminalID(headers);

            var contentToSend = "";
            // Body lookup order: the first content parameter, else the first jsonContent
            // parameter, else an empty body; Post looks only for content.
            var content_parameter = action.Parameters.FirstOrDefault(p => p.Type.Equals("content", StringComparison.InvariantCultureIgnoreCase));
            if (content_parameter != null)
            {
                contentToSend = content_parameter.Value;
            }
            else
            {
                var jsonContent = action.Parameters.FirstOrDefault(p => p.Type.Equals("jsonContent", StringComparison.InvariantCultureIgnoreCase));
                if (jsonContent != null)
                {
                    contentToSend = jsonContent.Value;
                }
            }

            HttpContent content = new StringContent(contentToSend, Encoding.UTF8, "application/json");

            var response = new HttpResponseMessage();

            try
            {
                AddHeadersToContent(content, headers);
                using (var tokenSource = new CancellationTokenSource(RequestTimeout))
                {

                    // Uses RequestTimeout, like Post.
                    response = _client.PutAsync(uri, content, tokenSource.Token).Result;
                }
            }
            catch (Exception e)
            {
                ExceptionManager.Manager.CatchException(new Exception("ErrorConnection"), e);
                return CreateEmptyInternalServerResult();
            }


            if (!response.IsSuccessStatusCode)
            {
                if (response.ReasonPhrase.Equals("SAPConnectionError", StringComparison.InvariantCultureIgnoreCase) || response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    ExceptionManager.Manager.CatchException(new Exception("ErrorConnection"), new Exception("SAPConnectionError"));
                    return CreateEmptyInternalServerResult();
                }
            }
            return ReadResponse(response);
        }

        private void SetClientVersion(Dictionary<string, string> headers)
        {
            // GetClientVersion is static on WMSSettings and is read on each Identify call.
            headers.Add("clientVersion", WMSSettings.GetClientVersion());
        }

        public virtual ConnectionResult UploadFile(string url, string filePath)
        {
            // Posts the file as the multipart part named logfile under its own file name, plus a
            // hardwareKey part taken from a freshly queried device ID, not from the cached
            // hardwareID.
            var fileName = Path.GetFileName(filePath);

            var serverUri = new Uri(new Uri(ServerAddress), url);

            var headers = new Dictionary<string, string>();
            SetTokenHeader(headers);
            SetUserNameHeader(headers);
            SetAddressIPv4Header(headers);
            SetClientTypeHeader(headers);
            SetScannerSettings(headers);
            SetTerminalID(headers);

            var response = new HttpResponseMessage();
            try
            {
                var content = new MultipartFormDataContent();
                // The whole file is read into memory; a missing or locked file throws here and is
                // reported as ErrorConnection with status 500.
                var fileBytes = File.ReadAllBytes(filePath);
                content.Add(new ByteArrayContent(fileBytes, 0, fileBytes.Length), "logfile", fileName);
                DeviceUniqueIDService device_uuid = new DeviceUniqueIDService();
                string hardwareKey = device_uuid.GetDeviceID();
                content.Add(new StringContent(hardwareKey), "hardwareKey");
                AddHeadersToContent(content, headers);
                // Setting only MediaType keeps the boundary parameter that
                // MultipartFormDataContent generated, which is what separates the parts in the
                // body.
                content.Headers.ContentType.MediaType = "multipart/form-data";

                using (var tokenSource = new CancellationTokenSource(RequestTimeout))
                {

                    response = _client.PostAsync(serverUri, content, tokenSource.Token).Result;
                }
            }
            catch (Exception e)
            {
                ExceptionManager.Manager.CatchException(new Exception("ErrorConnection"), e);
                return CreateEmptyInternalServerResult();
            }

            if (!response.IsSuccessStatusCode)
            {
                if (response.ReasonPhrase.Equals("SAPConnectionError", StringComparison.InvariantCultureIgnoreCase) || response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    ExceptionManager.Manager.CatchException(new Exception("ErrorConnection"), new Exception("SAPConnectionError"));
                    return CreateEmptyInternalServerResult();
                }
            }
            return ReadResponse(response);
        }

        public virtual string HttpUploadFile(string url, string filePath)
        {
            // Same upload as UploadFile without the hardwareKey part, returning the raw body text,
            // or an empty string on a send failure or an intercepted response.
            var fileName = Path.GetFileName(filePath);
            var serverUri = new Uri(new Uri(ServerAddress), url);


            var headers = new Dictionary<string, string>();
            SetTokenHeader(headers);
            SetUserNameHeader(headers);
            SetAddressIPv4Header(headers);
            SetClientTypeHeader(headers);
            SetScannerSettings(headers);
            SetTerminalID(headers);

            var response = new HttpResponseMessage();
            try
            {
                var content = new MultipartFormDataContent();
                var fileBytes = File.ReadAllBytes(filePath);
                content.Add(new ByteArrayContent(fileBytes, 0, fileBytes.Length), "logfile", fileName);
                AddHeadersToContent(content, headers);
                content.Headers.ContentType.MediaType = "multipart/form-data";

                using (var tokenSource = new CancellationTokenSource(RequestTimeout))
                {

                    response = _client.PostAsync(serverUri, content, tokenSource.Token).Result;
                }
            }
            catch (Exception e)
            {
                ExceptionManager.Manager.CatchException(new Exception("ErrorConnection"), e);
                return string.Empty;
            }

            if (!response.IsSuccessStatusCode)
            {
                if (response.ReasonPhrase.Equals("SAPConnectionError", StringComparison.InvariantCultureIgnoreCase) || response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    ExceptionManager.Manager.CatchException(new Exception("ErrorConnection"), new Exception("SAPConnectionError"));
                    return string.Empty;
                }
            }

            // Failing statuses other than the SAP reason or 403 still return their body text.
            return response.Content.ReadAsStringAsync().Result;
        }



        public bool CheckServerAddress(out string msg, TimeSpan timeout)
        {
            try
            {
                var serverAddress = ServerAddress.TrimEnd('/');
                serverAddress += "/api/Test/Get";
                var response = new HttpResponseMessage();
                var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, serverAddress);
                using (var tokenSource = new CancellationTokenSource(timeout))
                {
                    response = _client.SendAsync(httpRequestMessage, tokenSource.Token).Result;
                }
                msg = string.Empty;
                // Only 200 counts as reachable; any other status returns false with an empty
                // message.
                return (response.StatusCode == System.Net.HttpStatusCode.OK);
            }
            catch (Exception e)
            {
                // An empty or malformed address, a timeout or a network error all end here, with
                // the exception text returned in msg.
                msg = e.Message;
                return false;
            }
        }

        public async Task<string> TestDownloadFileSpeed(CancellationToken userCancelToken, ConnectionTestDataRow connectionTestDataRow)
        {
            // Downloads the latest app package in 16 KB chunks to a temporary file just to measure
            // throughput, updating the row's progress and speed after each chunk; returns the last
            // speed text, the server's error body, or an exception message.
            int bufferSize = 1024 * 16;

            string speed = string.Empty;
            var serverAddress = ServerAddress.TrimEnd('/');
            serverAddress += "/download/getlatestandroidapp";

            // The clock starts before the request, so connection setup and server latency count
            // toward the measured speed.
            var dt1 = DateTime.Now;

            var fileToWriteTo = string.Empty;
            try
            {
                using (CancellationTokenSource requestCTS = new CancellationTokenSource(RequestTimeout))
                {
                    // The linked token cancels on whichever comes first, RequestTimeout or the
                    // caller's token.
                    using (CancellationTokenSource linkedCts = CancellationTokenSource.CreateLinkedTokenSource(requestCTS.Token, userCancelToken))
                    {

                        // ResponseHeadersRead returns as soon as the headers arrive, so the body
                        // is streamed and measured chunk by chunk instead of being buffered first.
                        using (HttpResponseMessage response = await _client.GetAsync(serverAddress, HttpCompletionOption.ResponseHeadersRead, linkedCts.Token))
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                using (Stream streamToReadFrom = await response.Content.ReadAsStreamAsync(linkedCts.Token))
                                {
                                    fileToWriteTo = Path.GetTempFileName();
                                    string fileToWriteFilename = response.Content.Headers?.ContentDisposition?.FileName;
                                    // -1 when the server sends no Content-Length.
                                    long contentLength = response.Content.Headers.ContentLength ?? -1;

                                    using (Stream streamToWriteTo = File.Open(fileToWriteTo, FileMode.Create))
                                    {
                                        long totalRead = 0;
                                        byte[] buffer = new byte[bufferSize];
                                        Boolean isMoreDataToRead = true;

                                        do
                                        {
                                            linkedCts.Token.ThrowIfCancellationRequested();

                                            int read = await streamToReadFrom.ReadAsync(buffer, 0, buffer.Length, linkedCts.Token);
                                            if (read == 0)
                                            {
                                                isMoreDataToRead = false;
                                            }
                                            else
                                            {
                                                await streamToWriteTo.WriteAsync(buffer, 0, read);
                                                totalRead += read;
                                                var dt2 = DateTime.Now;

                                                // totalRead / 1024 is integer division, so partial
                                                // kilobytes are dropped; for example 5,242,880 bytes
                                                // after 2 s gives 5120 / 2 = 2560, shown as
                                                // 2560(kb/s).
                                                var kbps = Math.Round((totalRead / 1024) / ((dt2 - dt1).TotalSeconds), 2);
                                                speed = string.Format("{0}(kb/s)", kbps);
                                                // Fraction of the announced length, for example
                                                // 1,048,576 of 4,194,304 bytes gives 0.25.
                                                connectionTestDataRow.DownloadProgress = totalRead * 1d / (contentLength * 1d);
                                                connectionTestDataRow.ConnectionSpeed = speed;

                                            }
                                        } while (isMoreDataToRead);

                                    }
                                    // The temporary file serves only the measurement and is
                                    // deleted once fully written.
                                    File.Delete(fileToWriteTo);
                                }
                            }
                            else
                            {
                                // On a failing status the response body text is returned in place
                                // of a speed.
                                speed = await response.Content.ReadAsStringAsync(linkedCts.Token);
                            }
                        }
                    }

                }

            }
            catch (Exception err)
            {
                // Cancellation, a timeout or an I/O error returns the exception message and
                // removes any partly written temporary file.
                speed = err.Message;
                if (File.Exists(fileToWriteTo))
                    File.Delete(fileToWriteTo);
            }

            return speed;
        }
    }
}
