/*
 * Fetches the company databases available for a pair of WMS credentials and turns them into
 * bindable CompanyDbInfo objects. GetCompanyDbInfoList first calls LoadFromDatabase, which sends a
 * GET through the ServerConnection taken from Splat's service locator and deserializes the JSON
 * body into SimpleBusinessItem objects. ConvertToCompanyDbInfo then copies four header fields from
 * each item, keeping the server's order.
 */
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.Json;

namespace CylaLia.Client.Net.Tools
{
    internal class CompanyDbInfoManager
    {
        private string _userNameWMS;
        private string _passwordWMS;

        public CompanyDbInfoManager(string userNameWMS, string passwordWMS)
        {
            _userNameWMS = userNameWMS;
            _passwordWMS = passwordWMS;
        }

        public ObservableCollection<CompanyDbInfo> GetCompanyDbInfoList()
        {
            var simpleBusinessItemList = LoadFromDatabase();

            return ConvertToCompanyDbInfo(simpleBusinessItemList);
        }

        /// <summary>
        /// An empty input list gives an empty collection, which is also what callers get after a
        /// request that returns no content.
        /// </summary>
        private ObservableCollection<CompanyDbInfo> ConvertToCompanyDbInfo(List<SimpleBusinessItem> sbList)
        {
            var result = new ObservableCollection<CompanyDbInfo>();
            foreach (var sbItem in sbList)
            {
                CompanyDbInfo companyDbInfoItem = new CompanyDbInfo()
                {
                    ServerName = sbItem.Header["ServerName"]?.ToString(),
                    CompanyName = sbItem.Header["CompanyName"]?.ToString(),
                    Version = sbItem.Header["Version"]?.ToString(),
                    DatabaseName = sbItem.Header["DatabaseName"]?.ToString(),
                };
                result.Add(companyDbInfoItem);
            }

            return result;
        }

        private List<SimpleBusinessItem> LoadFromDatabase()
        {
            List<SimpleBusinessItem> result = new();

            // Null credentials are sent as empty parameters, and escaping keeps characters such as
            // '&' or '=' inside a password from splitting the query string.
            string address = $"api/CompanyList?userNameWMS={Uri.EscapeDataString(this._userNameWMS ?? string.Empty)}&passwordWMS={Uri.EscapeDataString(this._passwordWMS ?? string.Empty)}";

            var connection = Splat.Locator.Current.GetService<ServerConnection>();
            ConnectionResult response = connection.Get(address, 30);

            // 204 (no companies) and a failed request both come back without content.
            if (string.IsNullOrEmpty(response.ResponseContent))
            {
                return result;
            }

            var paginationString = response.Headers["X-Pagination"];

            // The body must be a JSON array of SimpleBusinessItem objects.
            result = JsonSerializer.Deserialize<List<SimpleBusinessItem>>(response.ResponseContent);

            return result;
        }
    }
}
