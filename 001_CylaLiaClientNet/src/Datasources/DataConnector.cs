/*
 * Declares a disposable data source contract with Open, MoveNext and Close, an untyped Current
 * list, a string Mapping array, an item count, a LoadAll flag and an observable Buffer of items.
 */
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.CTBusinessObject;
using System.Collections;
using System.Collections.ObjectModel;

namespace CylaLia.Client.Net.Datasources
{
    public enum SubItemDataType
    {
        Item, Batches, Serials
    }

    public interface IDataConnector : IDisposable
    {
        bool IsOpen { get; }
        bool LoadAll { get; set; }

        IList Current { get; }
        string[] Mapping { get; }
        void Close();

        bool MoveNext();

        bool Open();

        int GetItemsCount();

        ObservableCollection<SimpleBusinessItem> Buffer { get; }
    }
}
