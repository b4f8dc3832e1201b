/*
 * Loads rows from a server page by page into a buffer of SimpleBusinessItem and reads them through
 * a cursor. Open clears the buffer and loads the first page from Url; MoveNext follows the
 * NextPageLink from the X-Pagination response header, appends that page and puts the cursor on its
 * first row. Current formats the mapped columns of the cursor row for display. GetDataChunk sends
 * a GET when Urlcontent is empty and otherwise a PUT carrying the serialized items, then gathers
 * every page when display-all is chosen. Entries in QueryParams become a $filter on each load.
 */
using CylaLia.Client.Net.Converters;
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.CTBusinessObject;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.UI.AppDescription;
using Splat;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CylaLia.Client.Net.Datasources
{
    public class RemoteDataSource : IDataConnector
    {
        static NLog.Logger log = NLog.LogManager.GetLogger("Remote Data source");
        /// <summary>
        /// Resolved from the Splat locator on every access; it supplies the date and quantity
        /// number formats used by Current.
        /// </summary>
        static CT_Application ctApp => Locator.Current.GetService<CT_Application>();
        public bool LoadAll { get; set; }

        //Internal fields
        private Dictionary<string, dynamic> _queryParams;
        /// <summary>
        /// Column names in the order Current returns them.
        /// </summary>
        private string[] _mapping;
        private bool _isOpen = false;
        private ServerConnection _connection;
        private string[] _filterColumns;
        /// <summary>
        /// Column whose values Current returns unformatted, even for dates or numbers.
        /// </summary>
        private string _bindField;
        private string _namesQueryParam;
        private bool _finished;
        private ObservableCollection<SimpleBusinessItem> _buffer;
        /// <summary>
        /// Index into _buffer of the cursor row; -1 until MoveNext places it.
        /// </summary>
        private int _currentIdx;
        private int _totalRows;
        private int _totalPages;
        /// <summary>
        /// Next page address from the last response; empty means MoveNext returns false.
        /// </summary>
        private String nextLink;
        private String prevLink;


        public RemoteDataSource(string url, string[] columns, string[] filter, string bindField)
        {
            this.Url = url;
            _bindField = bindField;
            _mapping = columns;
            _buffer = new ObservableCollection<SimpleBusinessItem>();
            // The connection is resolved once here and used for every request.
            _connection = Locator.Current.GetService<ServerConnection>();
            _queryParams = new Dictionary<string, dynamic>();
            _filterColumns = filter;
            LoadAll = false;
        }

        public void Close()
        {
            _isOpen = false;
            _buffer.Clear();
            _currentIdx = -1;
        }

        /// <summary>
        /// Returns one entry per mapped column; a column missing from the row's header, matched
        /// ignoring case, stays null. DateTime values become short date strings in the app's
        /// format. For columns whose name starts with "Field", decimal, float and double values use
        /// the "n" format with the app's quantity number format. The bind column is always raw. Any
        /// exception, such as a cursor of -1 right after Open, is logged and the array is returned
        /// as filled so far.
        /// </summary>
        public IList Current
        {
            get
            {
                object[] rows = new object[_mapping.Length];
                int i;
                try
                {
                    var sbo = _buffer[_currentIdx];
                    for (i = 0; i < _mapping.Length; i++)
                    {
                        if (sbo.Header.Any(prp => prp.Name.Equals(_mapping[i], StringComparison.InvariantCultureIgnoreCase)))
                        {
                            Type type = sbo.Header[_mapping[i]].GetType();
                            var value = sbo.Header[_mapping[i]];
                            if (type == typeof(DateTime) && !_mapping[i].ToString().Equals(_bindField, StringComparison.InvariantCultureIgnoreCase))
                            {
                                rows[i] = DateTimeParser.CTToShortDateString((DateTime)value, ctApp.DateFormat, ctApp.DateSeparator);
                            }
                            else if ((_mapping[i].StartsWith("Field", StringComparison.InvariantCultureIgnoreCase)) && (!_mapping[i].ToString().Equals(_bindField, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                if (type == typeof(decimal) || type == typeof(float) || type == typeof(Double))
                                {
                                    rows[i] = ((IFormattable)value).ToString("n", ctApp.QtyNumberFormatInfo);
                                }
                                else
                                {
                                    rows[i] = sbo.Header[_mapping[i]];
                                }
                            }
                            else
                            {
                                rows[i] = sbo.Header[_mapping[i]];
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
                return rows;
            }
        }

        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }
        }

        public string[] Mapping
        {
            get
            {
                return _mapping;
            }
        }

        /// <summary>
        /// A missing next link ends the walk with false. Rows are appended, so the buffer count
        /// taken before the load is the index of the new page's first row; with 20 rows buffered,
        /// the cursor moves to 20. Load failures are logged and give false.
        /// </summary>
        public bool MoveNext()
        {
            if (!String.IsNullOrEmpty(this.nextLink))
            {
                try
                {
                    var first = _buffer.Count;
                    this.GetDataChunk(this.nextLink);
                    if (_buffer.Count == 0)
                        return false;
                    // The cursor moves to the first row of the page just added.
                    _currentIdx = first;
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    return false;
                }

            }
            else
                return false;
            return true;
        }


        /// <summary>
        /// Adds one page to _buffer, or every page in display-all mode, without clearing what is
        /// already there.
        /// </summary>
        private void GetDataChunk(string url)
        {

            // A separator is always appended so a filter can follow an existing query.
            if (!url.Contains("?"))
                url += "?";
            else
                url += "&";
            string qry_filter = "";
            // Each parameter becomes substring('value', key), joined with " || ". Quotes are
            // doubled, and "%7C%7C" first gets a quote inserted: "a%7C%7Cb" becomes "a%7C'%7Cb",
            // then "a%7C''%7Cb".
            if (_queryParams.Count > 0)
            {
                qry_filter = "$filter=";
                var i = 0;
                foreach (KeyValuePair<String, dynamic> param in _queryParams)
                {
                    if (i > 0)
                    {
                        qry_filter += " || ";
                    }
                    var valueStr = param.Value.ToString();
                    valueStr = valueStr.Replace("%7C%7C", "%7C'%7C").Replace("'", "''");
                    qry_filter += String.Format("substring('{0}', {1})", valueStr, param.Key);
                    i += 1;
                }
                url += qry_filter;
            }

            SimpleBusinessItem[] items = null;

            if ((this.Urlcontent == null) || (this.Urlcontent.BusinessItems.Count == 0))
            {
                var result = this._connection.Get(url);

                // NoContent returns before the pagination header is read, leaving the buffer and
                // links as they were.
                if (result.StatusCode == HttpStatusCode.NoContent)
                {
                    return;
                }

                var paginationJson = result.Headers["X-Pagination"];
                var responseContent = result.ResponseContent;
                // X-Pagination holds JSON with TotalCount, TotalPages, PrevPageLink and
                // NextPageLink; a null next link becomes empty, which ends paging.
                JsonObject headerJson = JsonNode.Parse(paginationJson).AsObject();
                _totalRows = (int)headerJson["TotalCount"];
                _totalPages = (int)headerJson["TotalPages"];
                prevLink = (string)headerJson["PrevPageLink"];
                nextLink = (string)headerJson["NextPageLink"] ?? "";

                nextLink = ConnectionTools.CorrectServerAddress(nextLink);


                items = JsonSerializer.Deserialize<SimpleBusinessItem[]>(responseContent);
            }
            else
            {
                var action = new ActionDescription();
                bool displayall = false;
                action.Url = url;
                // A single item is serialized alone. Display-all is chosen when the second of two
                // items, or the third of three, has DisplayAll true, or when LoadAll is set;
                // LoadAll has no effect with one item, since this branch is checked first.
                if (this.Urlcontent.BusinessItems.Count == 1)
                {
                    action.Parameters = new ActionParameter[1] {
                        new ActionParameter() { Name = "1", Type="content", Value= JsonSerializer.Serialize<BusinessItem>(this.Urlcontent.BusinessItems[0]) }
												};
                }
                else if (Urlcontent.BusinessItems.Count == 2 && Urlcontent.BusinessItems[1].Header.GetValue<bool>("DisplayAll") || (Urlcontent.BusinessItems.Count == 3 && Urlcontent.BusinessItems[2].Header.GetValue<bool>("DisplayAll")) || this.LoadAll)
                {
                    displayall = true;
                    action.Parameters = new ActionParameter[2] { new ActionParameter() {
                             Name = "1",
                             Type = "content", Value = JsonSerializer.Serialize<BusinessItemPlaceholder>(this.Urlcontent)
                         }, new ActionParameter()
                         {
                             Name = "displayall", Type="uri", Value="true"
                         }
                    };
                }
                else
                {
                    action.Parameters = new ActionParameter[1] { new ActionParameter() {
                             Name = "1",
                             Type = "content", Value = JsonSerializer.Serialize<BusinessItemPlaceholder>(this.Urlcontent)
                         }
                    };
                }



                List<SimpleBusinessItem> li = new List<SimpleBusinessItem>();


                // Outside display-all this runs once. In display-all it repeats until the
                // collected rows reach TotalCount: with 250 rows and 100 per page, three PUTs are
                // sent.
                do
                {
                    // Without query parameters, the last item's FilterText, when present and not
                    // empty, becomes a substring filter on FilterValue.
                    if (displayall && String.IsNullOrEmpty(qry_filter) && this.Urlcontent.BusinessItems.Count > 1)
                    {
                        var index = this.Urlcontent.BusinessItems.Count;
                        if (Urlcontent.BusinessItems[index - 1].Header.Exists(p => p.Name.Equals("FilterText", StringComparison.InvariantCultureIgnoreCase)))
                        {
                            var filter = this.Urlcontent.BusinessItems[index - 1].Header.GetValue<string>("FilterText");
                            if (string.IsNullOrEmpty(filter))
                            {
                                qry_filter = "";
                            }
                            else
                            {
                                qry_filter = $"$filter=substring('{filter}', FilterValue)";
                            }

                        }

                        action.Url += qry_filter;
                    }
                    // The target URL travels inside the action. A NoContent reply on any page
                    // returns before the buffer is touched.
                    var result = this._connection.Put("", action);
                    if (result.StatusCode == HttpStatusCode.NoContent)
                    {
                        return;
                    }

                    var paginationJson = result.Headers["X-Pagination"];
                    var responseContent = result.ResponseContent;
                    JsonObject headerJson = JsonNode.Parse(paginationJson).AsObject();
                    _totalRows = (int)headerJson["TotalCount"];
                    _totalPages = (int)headerJson["TotalPages"];
                    prevLink = (string)headerJson["PrevPageLink"];
                    nextLink = (string)headerJson["NextPageLink"] ?? "";

                    nextLink = ConnectionTools.CorrectServerAddress(nextLink);


                    li.AddRange(JsonSerializer.Deserialize<SimpleBusinessItem[]>(responseContent));


                    // Later pages go to the next link with the same filter appended.
                    action.Url = nextLink + "&" + qry_filter;
                } while (displayall && li.Count < _totalRows);


                items = li.ToArray();
            }
            foreach (var item in items)
            {
                _buffer.Add(item);
            }
        }

        /// <summary>
        /// A load that throws leaves the source closed and returns false; a NoContent reply still
        /// opens it with an empty buffer. The cursor starts at -1.
        /// </summary>
        public bool Open()
        {
            try
            {
                _buffer.Clear();
                GetDataChunk(Url);
                _isOpen = true;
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

        public string Url
        {
            get; private set;
        }
        /// <summary>
        /// When this holds items, loads are PUT requests carrying them instead of GET requests.
        /// </summary>
        public CylaLia.Client.Net.CTBusinessItem.BusinessItemPlaceholder Urlcontent { get; set; }

        /// <summary>
        /// Returns the live dictionary; keys are field names and values are matched as text,
        /// applied on the next load.
        /// </summary>
        public Dictionary<string, dynamic> QueryParams
        {
            get
            {
                return _queryParams;
            }
        }

        /// <summary>
        /// Names come from the first buffered row's header; nothing is returned before a row is
        /// loaded.
        /// </summary>
        public IEnumerable<string> DataSourceFields
        {
            get
            {
                if (_buffer != null && _buffer.Count > 0)
                {
                    return _buffer[0].Header.Select(pr => pr.Name);
                }
                else
                {
                    return Enumerable.Empty<string>();
                }
            }
        }

        /// <summary>
        /// Offset indexes the whole buffer, not the cursor; an offset at or past the count throws
        /// IndexOutOfRangeException.
        /// </summary>
        public T GetValue<T>(string key, int offset)
        {
            T retVal = default(T);
            if (_buffer.Count <= offset)
                throw new IndexOutOfRangeException("Remote Datasource out of range");
            retVal = _buffer[offset].Header.GetValue<T>(key);
            return retVal;
        }

        /// <summary>
        /// Counts rows loaded so far, which can be fewer than the server's TotalCount.
        /// </summary>
        public int GetItemsCount()
        {
            return _buffer.Count;
        }

        public ObservableCollection<SimpleBusinessItem> Buffer
        {
            get
            {
                return _buffer;
            }
        }
    }
}
