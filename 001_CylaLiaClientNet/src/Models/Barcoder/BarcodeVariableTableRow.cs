/*
 * Table row that wraps one BarcodeVariable and raises PropertyChanged only when the whole Variable
 * reference is replaced; changes inside the variable are not forwarded.
 */
using System.ComponentModel;

namespace CylaLia.Client.Net.Models.Barcoder
{
    public class BarcodeVariableTableRow : INotifyPropertyChanged
    {
        private BarcodeVariable _variable;
        public BarcodeVariable Variable { get { return _variable; } set { _variable = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Variable))); } }
        public event PropertyChangedEventHandler PropertyChanged;


    }
}
