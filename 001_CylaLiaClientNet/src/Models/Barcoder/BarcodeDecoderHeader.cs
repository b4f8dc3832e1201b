/*
 * Describes one barcode decoder: its code, name and enabled flag, whether the GS1 decoder is used,
 * an ordered collection of processing rules, and the variables those rules read and write. Rules
 * and BarcodeVariables stay null until they are assigned or Init runs, so Init must come before
 * GetNextId or any use of the collections. When Init creates a fresh variable list, it seeds that
 * list with the BARCODE input variable at id 0.
 */
using CylaLia.Client.Net.Models.Barcoder.Enums;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace CylaLia.Client.Net.Models.Barcoder
{

    public class BarcodeDecoderHeader : INotifyPropertyChanged
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }

        private bool _useGs1Decoder;
        /// <summary>
        /// Only UseGs1Decoder raises PropertyChanged. Changes to Code, Name, Enabled or the
        /// collection references are not announced to bindings.
        /// </summary>
        public bool UseGs1Decoder
        {
            get { return _useGs1Decoder; }
            set { _useGs1Decoder = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UseGs1Decoder))); }
        }

        public ObservableCollection<IBarcodeProcessingRule> Rules { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;


        public ObservableCollection<BarcodeVariable> BarcodeVariables { get; set; }

        /// <summary>
        /// Fills in only what is null, so a second call, or a call after deserialization has
        /// supplied the lists, keeps the existing content. An empty but non-null BarcodeVariables
        /// list gets no BARCODE entry.
        /// </summary>
        public void Init()
        {
            if (Rules == null)
                Rules = new ObservableCollection<IBarcodeProcessingRule>();
            if (BarcodeVariables == null)
            {
                BarcodeVariables = new ObservableCollection<BarcodeVariable>();
                // With the seed at id 0, the next GetNextId returns 1.
                BarcodeVariables.Add(new BarcodeVariable
                {
                    Id = 0,
                    Name = "BARCODE",
                    PassToOutput = true,
                    Type = BarcodeVariableTypeEnum.Input

                });
            }
        }

        /// <summary>
        /// Throws if BarcodeVariables is null, so call Init first. With ids 0 and 3 it returns 4;
        /// an empty list gives 0. Gaps are never reused.
        /// </summary>
        public int GetNextId()
        {
            return BarcodeVariables.Select(x => x.Id).DefaultIfEmpty(-1).Max() + 1;
        }
    }
}
