/*
 * Serves rows from an in-memory SubBusinessItem through a forward-only cursor. DS supplies the
 * current row set by filtering the item's containers against QueryParams. TotalCount,
 * GetItemsCount, Current and LocalDataBuffer all read through DS, so the filter runs again on
 * every access. Open and Close reset the cursor to before the first row, MoveNext advances it, and
 * Current projects the row at the cursor onto the Mapping column names.
 */
using CylaLia.Client.Net.CTBusinessItem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CylaLia.Client.Net.Datasources
{
    using NLog;


    /// <summary>
    /// Mobile client local datasource
    /// </summary>
    public class LocalDataSource : IDataConnector
    {
        private static Logger log = LogManager.GetLogger("Local Data source");

        private string[] _mapping;
        private bool _isOpen;
        private SubItemDataType _type;
        /// <summary>
        /// datasource for server  app
        /// </summary>
        private CylaLia.Client.Net.CTBusinessItem.SubBusinessItem _datasource;
        public bool LoadAll { get; set; }
        private System.Collections.ObjectModel.ObservableCollection<SimpleBusinessItem> _buffer;
        private Dictionary<string, object> _queryParams;
        private string _namesQueryParam;

        /// <summary>
        /// -1 means before the first row; only Open, Close and MoveNext change it.
        /// </summary>
        private int _currentIdx = -1;

        private string[] _filterColumns;

        public SubBusinessItem Datasource { get { return _datasource; } set { _datasource = value; } }

        public LocalDataSource(SubBusinessItem subItem, string[] columns, string[] filter)
        {
            _datasource = subItem;
            _mapping = columns;
            _queryParams = new Dictionary<string, object>();
            // For columns {"Id","Name"} this gives "names=Id,Name"; a null columns array makes
            // string.Join throw here.
            _namesQueryParam = string.Format("names={0}", string.Join(",", columns));
            _buffer = new System.Collections.ObjectModel.ObservableCollection<SimpleBusinessItem>();
            _filterColumns = filter;
        }

        public void Close()
        {
            _isOpen = false;
            _currentIdx = -1;
        }

        public IList Current
        {
            get
            {
                // Columns the row lacks stay null, so the result always has one slot per mapped
                // column.
                object[] props = new object[Mapping.Length];

                try
                {
                    // Before the first MoveNext, or after a filter change shrinks DS, ElementAt
                    // throws; the catch logs it and the array is returned with its unfilled slots
                    // left null.
                    var d = DS.ElementAt(_currentIdx);

                    for (int i = 0; i < Mapping.Length; i++)
                    {
                        // The name check ignores case, so a mapped "id" matches a property named
                        // "Id".
                        if (d.Properties.Any(prp => prp.Name.Equals(_mapping[i], StringComparison.InvariantCultureIgnoreCase)))

                        {
                            props[i] = d[Mapping[i]];
                        }

                    }
                }
                catch (Exception e)
                {
                    log.Error(e);
                }

                return props;
            }
        }

        public bool IsOpen { get { return _isOpen; } }

        public string[] Mapping { get { return _mapping; } }

        public bool MoveNext()
        {
            // Compares against the filtered count, so with 3 matching rows the index stops at 2
            // and the fourth call returns false.
            if (_currentIdx + 1 >= this.TotalCount)
            {
                return false;
            }

            _currentIdx++;
            return true;
        }

        public bool Open()
        {
            _isOpen = true;
            _currentIdx = -1;
            return true;
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// return whole datasource items count
        /// </summary>
        public int GetItemsCount()
        {
            return DS.Count();
        }

        public SubItemDataType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// returns count of DS with query params
        /// </summary>
        public int TotalCount
        {
            get
            {
                return this.DS.Count();
            }
        }



        public Dictionary<string, object> QueryParams { get { return _queryParams; } }

        public IEnumerable<SubBusinessItemContainer> DS
        {
            get
            {
                if (_datasource == null)
                {
                    return Enumerable.Empty<SubBusinessItemContainer>();
                }
                // With no query parameters every container is returned unfiltered.
                if (this.QueryParams.Count == 0)
                {
                    return _datasource.Properties;
                }

                // A container matches when any of its properties is named as a key in QueryParams
                // and its value, lowercased with null read as empty, contains that key's value
                // lowercased; for example {"City":"par"} matches a City of "Paris". The key lookup
                // itself is case-sensitive, since the dictionary uses the default string comparer.
                return _datasource.Properties.Where(c => c.Properties.Any(p =>
                (this.QueryParams.ContainsKey(p.Name)) &&
                (((p.Value != null ? p.Value : string.Empty)).ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains(this.QueryParams[p.Name].ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture)))
                ));
            }
        }

        /// <summary>
        /// Builds a new collection from DS on each get, so adding or removing items in it leaves
        /// the datasource's own container list unchanged.
        /// </summary>
        public ObservableCollection<SubBusinessItemContainer> LocalDataBuffer { get { return new ObservableCollection<SubBusinessItemContainer>(DS); } }

        public System.Collections.ObjectModel.ObservableCollection<SimpleBusinessItem> Buffer
        {
            get { return _buffer; }
        }
    }
}
