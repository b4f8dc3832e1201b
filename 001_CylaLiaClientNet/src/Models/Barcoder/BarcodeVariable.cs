/*
 * Named value that decoder rules consume or produce, carrying optional GS1 data, output flags, a
 * test value for trial runs and a runtime Value. Identity rests on Id alone: Equals and
 * GetHashCode ignore every other member. As a result, collection lookups and removals match any
 * variable that has the same Id, whatever its name.
 */
using CylaLia.Client.Net.Models.Barcoder.Enums;
using CylaLia.Client.Net.Models.Barcoder.GS1;
using System;
using System.ComponentModel;

namespace CylaLia.Client.Net.Models.Barcoder
{
    public class BarcodeVariable : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Stays -1 until a real id is assigned, for example one from
        /// BarcodeDecoderHeader.GetNextId.
        /// </summary>
        public int Id { get; set; } = -1;
        public string Name { get; set; }
        public string Description { get; set; }

        public GS1Value GS1 { get; set; }

        public bool IsGlobalOutput { get; set; }
        public bool PassToOutput { get; set; }

        private string _testValue;
        /// <summary>
        /// Only TestValue raises PropertyChanged; the other members change silently.
        /// </summary>
        public string TestValue { get { return _testValue; } set { _testValue = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TestValue))); } }
        public object Value { get; set; }
        public bool Calculated { get; set; }
        public BarcodeVariableTypeEnum Type { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public override string ToString()
        {
            // A null GS1 renders as nothing, so the result is, for example, "BARCODE " with a
            // trailing space.
            return $"{Name} {GS1}";
        }

        /// <summary>
        /// Shallow copy: GS1 and Value references are shared with the original, and because the
        /// event field is copied too, the clone starts with the same PropertyChanged handlers.
        /// </summary>
        public BarcodeVariable Clone()
        {
            return this.MemberwiseClone() as BarcodeVariable;
        }
        object ICloneable.Clone()
        {
            return Clone();
        }

        public override bool Equals(object obj)
        {
            return obj is BarcodeVariable variable &&
                   Id == variable.Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
