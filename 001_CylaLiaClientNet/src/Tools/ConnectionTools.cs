/*
 * Static helpers that read a response body or one header value from three response types, and that
 * adjust server URLs. Each header helper returns an empty string when the header is missing and
 * the first value when it is repeated.
 */
using CylaLia.Client.Net.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;

namespace CylaLia.Client.Net.Tools
{
    public class ConnectionTools
    {
        public static string GetContent(HttpWebResponse response)
        {
            string responseContent;
            using (StreamReader sr = new StreamReader(response.GetResponseStream()))
            {
                responseContent = sr.ReadToEnd();
            }
            return responseContent;
        }

        public static string GetHeaderValue(HttpWebResponse response, string headerName)
        {
            string paginationHeaderContent = "";
            var collectionHeaders = response.Headers.GetValues(headerName);
            if (collectionHeaders != null && collectionHeaders.Any())
            {
                paginationHeaderContent = collectionHeaders[0];
            }

            return paginationHeaderContent;
        }

        public static string GetHeaderValue(ConnectionResult response, string headerName)
        {
            string paginationHeaderContent = "";

            if(response.Headers.ContainsKey(headerName))
            {
                paginationHeaderContent = response.Headers[headerName];
            }

            return paginationHeaderContent;
        }

        public static string GetContent(HttpResponseMessage response)
        {
            // Blocking on Result makes the calling thread wait until the whole body has been read.
            return response.Content.ReadAsStringAsync().Result;
        }

        public static string GetHeaderValue(HttpResponseMessage response, string headerName)
        {
            string paginationHeaderContent = "";
            IEnumerable<string> collectionHeaders = null;
            if (response.Headers.TryGetValues(headerName, out collectionHeaders))
            {
                paginationHeaderContent = collectionHeaders.First();
            }
                
            return paginationHeaderContent;
        }

        public static string CorrectServerAddress(string currentAddress)
        {
            if (currentAddress.Contains(":56001"))
            {
                currentAddress = currentAddress.Replace("http://", "https://");
            }
            return currentAddress;
        }

        public static string AddBiggerPageSizee(string currentAddress)
        {
            if (string.IsNullOrEmpty(currentAddress))
            {
                return currentAddress;
            }

            // The address must be absolute, or the Uri constructor throws UriFormatException.
            Uri uri = new Uri(currentAddress);

            // Parse the query string into a collection
            var queryParams = HttpUtility.ParseQueryString(uri.Query);

            // Modify a parameter
            queryParams["pageSize"] = "1000";

            // Rebuild the URL
            var newUri = new Uri(uri.AbsoluteUri.Split('?').FirstOrDefault() + "?" + queryParams.ToString());
            return newUri.ToString();

        }
    }
}
