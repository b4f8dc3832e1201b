/*
 * Reads rows from a paged remote endpoint into an in-memory buffer and exposes them one at a time
 * through a cursor. Open clears the buffer and calls GetDataChunk, which builds the query string
 * from the column list and QueryParams, issues a GET, or a PUT when Urlcontent holds items, and
 * reads paging totals and links from the X-Pagination response header. Each fetched row gets
 * picker text and is appended to Buffer, and further pages are fetched while rows remain and a
 * next link exists. MoveNext advances the index that Current reads, and Close resets both buffer
 * and index.
 */
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.CTBusinessObject;
using CylaLia.Client.Net.Converters;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.UI.AppDescription;
using NLog;
using Splat;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>
/// Remote data source
/// </summary>
namespace CylaLia.Client.Net.Datasources
{
    public class AcbRemoteDataSource : IDataConnector
    {
        /// <summary>
        /// Filter values keyed by column name; GetDataChunk turns them into OR-joined substring
        /// terms of a $filter parameter.
        /// </summary>
        private Dictionary<string, object> _queryParams;
        /// <summary>
        /// Requested column names; they also fix the order of the values that Current returns.
        /// </summary>
        private string[] _mapping;
        private bool _isOpen;
        private ServerConnection _connection;
        private string[] _filterColumns;
        private string _namesQueryParam;
        /// <summary>
        /// Holds the rows of every page fetched since the last Open or Close; later pages are
        /// appended.
        /// </summary>
        private ObservableCollection<SimpleBusinessItem> _buffer;
        /// <summary>
        /// Index into _buffer of the current row; -1 means positioned before the first row.
        /// </summary>
        private int _currentIdx;
        /// <summary>
        /// Total row count reported by the server in X-Pagination, used by MoveNext to detect the
        /// end.
        /// </summary>
        private int _totalRows;
        private int _totalPages;
        /// <summary>
        /// Next page URL from X-Pagination; empty when the server reports none.
        /// </summary>
        private string nextLink;
        private string prevLink;
        private static Logger log = LogManager.GetLogger("Acb remote Data source");
        private static CT_Application ctApp => Locator.Current.GetService<CT_Application>();
        /// <summary>
        /// if true, loads all items
        /// </summary>
        public bool LoadAll { get; set; }
        /// <summary>
        /// Columns become the names query parameter; filter lists the columns whose values form
        /// each row's picker text.
        /// </summary>
        public AcbRemoteDataSource(string url, string[] columns, string[] filter)
        {
            Url = url;
            _mapping = columns;
            _buffer = new ObservableCollection<SimpleBusinessItem>();
            _connection = Locator.Current.GetService<ServerConnection>();
            _queryParams = new Dictionary<string, object>();
            _namesQueryParam = $"names={string.Join(",", columns)}";
            _filterColumns = filter;
            LoadAll = false;
        }

        /// <summary>
        /// Closes the datasource
        /// </summary>
        public void Close()
        {
            _isOpen = false;
            _buffer.Clear();
            _currentIdx = -1;
        }

        /// <summary>
        /// Gets current item
        /// </summary>
        public IList Current
        {
            get
            {
                // Columns missing from the row header stay null in the returned array.
                object[] ret = new object[_mapping.Length];
                // Reading before the first MoveNext gives index -1; the resulting exception is
                // logged and the all-null array is returned.
                try
                {
                    SimpleBusinessItem prow = _buffer[_currentIdx];
                    for (int i = 0; i < _mapping.Length; i++)
                    {
                        if (prow.Header.Any(prp => prp.Name.Equals(_mapping[i], StringComparison.InvariantCultureIgnoreCase)))
                        {
                            Type t = prow.Header[_mapping[i]]?.GetType();
                            if (t == typeof(DateTime))
                            {
                                var value = prow.Header[_mapping[i]];
                                // DateTime values are turned into short date text using the
                                // application's date format and separator.
                                ret[i] = DateTimeParser.CTToShortDateString((DateTime)value, ctApp.DateFormat, ctApp.DateSeparator);
                            }
                            else if (_mapping[i].StartsWith("Field", StringComparison.InvariantCultureIgnoreCase) && (t == typeof(decimal) || t == typeof(float) || t == typeof(double)))
                            {
                                var value = prow.Header[_mapping[i]];
                                ret[i] = ((IFormattable)value).ToString("n", ctApp.QtyNumberFormatInfo);
                                continue;
                            }
                            else
                            {
                                ret[i] = prow.Header[_mapping[i]];
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }

                return ret;
            }
        }

        /// <summary>
        /// Gets if datasource is open
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
        }

        /// <summary>
        /// Gets columns mapping (fields to query)
        /// </summary>
        public string[] Mapping
        {
            get { return _mapping; }
        }

        /// <summary>
        /// Moves to next record
        /// </summary>
        /// <returns></returns>
        public bool MoveNext()
        {
            // Example: with 2500 total rows and the index at 2499, there is no further row.
            if (_currentIdx + 1 == _totalRows)
                return false; //there are no more records

            // The index is at the last buffered row, so another page must be loaded before
            // advancing.
            if ((_currentIdx + 1) == _buffer.Count)
            {
                if (!string.IsNullOrEmpty(nextLink))
                {
                    try
                    {
                        // A failed page load ends iteration by returning false instead of
                        // throwing.
                        GetDataChunk(nextLink);
                    }

                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                else
                {
                    return false; //no more records
                }
            }
            _currentIdx++;
            return true;
        }

        private void GetDataChunk(string url)
        {
            // Example: "items" with columns Code and Name becomes
            // "items?pageSize=1000&names=Code,Name".
            if (!url.Contains("?"))
            {
                url += "?";
            }
            else
            {
                url += "&";
            }

            if (!url.Contains("pageSize=", StringComparison.InvariantCultureIgnoreCase))
            {
                url += "pageSize=1000&";
            }
            else
            {
                // An existing pageSize is handed to ConnectionTools.AddBiggerPageSizee rather than
                // appended a second time.
                url = ConnectionTools.AddBiggerPageSizee(url);
            }
            url += _namesQueryParam;
            if (_queryParams.Count > 0)
            {
                string sPars = $"&$filter=";
                int i = 0;
                foreach (var pair in _queryParams)
                {
                    if (i > 0)
                        sPars += " or ";
                    // Single quotes in the value are doubled; for example, key Code with value
                    // ab'c gives substring('ab''c', Code).
                    sPars += $"substring('{pair.Value?.ToString()?.Replace("'", "''")}', {pair.Key})";
                    i++;
                }
                url += sPars;
            }
            SimpleBusinessItem[]? sbitems = null;
            // Without placeholder items the page is read with a GET; otherwise the URL and content
            // are sent as an action through PUT.
            if (Urlcontent == null || Urlcontent.BusinessItems.Count == 0)
            {
                var res = _connection.Get(url, -1);

                // An empty response returns without changing the paging state or the buffer.
                if (res.StatusCode == HttpStatusCode.NoContent)
                    return;

                var jformat = res.Headers["X-Pagination"];
                var str = res.ResponseContent;

                // X-Pagination is parsed as a JSON object carrying TotalCount, TotalPages,
                // PrevPageLink and NextPageLink.
                var jsonObject = JsonNode.Parse(jformat).AsObject();
                _totalRows = (int)jsonObject["TotalCount"];
                _totalPages = (int)jsonObject["TotalPages"];
                prevLink = (string)jsonObject["PrevPageLink"];
                // A missing next link becomes an empty string, which MoveNext and the recursion
                // below read as the last page.
                nextLink = (string)jsonObject["NextPageLink"] ?? "";
                nextLink = ConnectionTools.CorrectServerAddress(nextLink);
                nextLink = ConnectionTools.AddBiggerPageSizee(nextLink);
                sbitems = System.Text.Json.JsonSerializer.Deserialize<SimpleBusinessItem[]>(str);
            }
            else
            {
                ActionDescription act = new ActionDescription();
                act.Url = url;
                // A single item is serialized on its own; several items are sent as the whole
                // placeholder.
                if (Urlcontent.BusinessItems.Count == 1)
                {
                    act.Parameters = new ActionParameter[] { new ActionParameter { Name = "1", Type = "content", Value = JsonSerializer.Serialize(Urlcontent.BusinessItems[0])} };
                }
                else
                {
                    act.Parameters = new ActionParameter[] { new ActionParameter { Name = "1", Type = "content", Value = JsonSerializer.Serialize(Urlcontent) } };
                }
                var res = _connection.Put("", act);
                if (res.StatusCode == HttpStatusCode.NoContent)
                    return;
                var jformat = res.Headers["X-Pagination"];
                var str = res.ResponseContent;

                var jsonObject = JsonNode.Parse(jformat).AsObject();
                _totalRows = (int)jsonObject["TotalCount"];
                _totalPages = (int)jsonObject["TotalPages"];
                prevLink = (string)jsonObject["PrevPageLink"];
                nextLink = (string)jsonObject["NextPageLink"] ?? "";
                nextLink = ConnectionTools.CorrectServerAddress(nextLink);
                nextLink = ConnectionTools.AddBiggerPageSizee(nextLink);
                sbitems = System.Text.Json.JsonSerializer.Deserialize<SimpleBusinessItem[]>(str);
            }

            foreach (var bi in sbitems)
            {//fix date format
                foreach (var item in bi.Header)
                {
                    // Only BODate properties whose names contain "date" are rewritten as
                    // yyyy-MM-dd text; values that fail to parse keep their original form.
                    if (item.DataType == PropertyDataType.BODate && item.Name.ToLower(CultureInfo.InvariantCulture).Contains("date"))
                    {
                        try
                        {
                            // DateTime.Parse reads the value using the current culture.
                            DateTime dt = DateTime.Parse(item.Value.ToString());
                            item.Value = dt.ToString("yyyy-MM-dd");
                        }
                        catch { }
                    }
                }
            }
            foreach (var bi in sbitems)
            {
                // The picker text is computed before the row is added, so every buffered row has
                // it set.
                bi.DisplayValueForPicker = GetRowText(bi);
                _buffer.Add(bi);
            }
            // Pages are requested recursively until the buffer reaches TotalCount or no next link
            // remains, so a single Open normally loads all pages.
            if(_buffer.Count < _totalRows && !string.IsNullOrEmpty(nextLink))
            {
                GetDataChunk(nextLink);
            }
        }

        private string GetRowText(SimpleBusinessItem it)
        {
            string retText = string.Empty;
            // No filter columns or a null row yields an empty string.
            if (_filterColumns == null || _filterColumns.Count() == 0 || it == null)
                return retText;
            // Example: filter columns Code and Name with values A1 and Pump give "A1 Pump ", each
            // value followed by a space.
            foreach (string ex in _filterColumns)
            {
                retText += string.Format("{0} ", it.Header[ex]);
            }

            return retText;
        }

        /// <summary>
        /// Opens the datasource
        /// </summary>
        /// <returns></returns>
        public bool Open()
        {
            // Any exception during loading leaves the source closed, and Open returns false.
            try
            {
                _buffer.Clear();
                GetDataChunk(Url);
                _isOpen = true;
                // The index is set only after loading, so the first MoveNext moves to row 0.
                _currentIdx = -1;
            }
            catch (Exception ex)
            {
                _isOpen = false;
            }

            return IsOpen;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Gets url of the datasource
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// When this holds business items, pages are requested by PUT with those items serialized
        /// as content instead of by GET.
        /// </summary>
        public BusinessItemPlaceholder Urlcontent { get; set; }
        /// <summary>
        /// Gets querystring parameters dictionary. After modifying this dictionary u should close/reopen the datasource
        /// </summary>
        public Dictionary<string, object> QueryParams
        {
            get { return _queryParams; }
        }

        /// <summary>
        /// Checks if there is a row where first column equals value
        /// </summary>
        /// <param name="value">first column</param>
        /// <returns>true if there is at least one</returns>
        public bool HasValue(object value)
        {
            // Compares the case-insensitive string form of each buffered row's first header value
            // with the string form of value.
            return _buffer.Count(sbi => sbi.Header[0].Value?.ToString().Equals(value.ToString(), StringComparison.InvariantCultureIgnoreCase)) > 0;
        }

        public int GetItemsCount()
        {
            return _buffer.Count;
        }

        /// <summary>
        /// Exposes the live buffer, so observers see rows as GetDataChunk adds them and when Open
        /// or Close clears them.
        /// </summary>
        public ObservableCollection<SimpleBusinessItem> Buffer
        {
            get
            {
                return _buffer;
            }
        }
    }
}
