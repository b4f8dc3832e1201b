/*
 * Shared state for the processing rules: name, enabled flag, stop-on-failure flag, rule type,
 * input and output variable lists with the count each side allows, and drag markers. A subclass
 * constructor runs after this one, so both lists already exist when it sets RuleType and the
 * allowed counts. Setters for Name, Enabled, StopProcessingNextOnFailure, the two lists and the
 * drag flags raise PropertyChanged on every assignment, even when the value is unchanged.
 * Calculated, RuleType and the allowed counts never notify.
 */
using CylaLia.Client.Net.Models.Barcoder.Enums;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace CylaLia.Client.Net.Models.Barcoder
{

    public abstract class BaseBarcodeProcessingRule : IBarcodeProcessingRule, INotifyPropertyChanged
    {
        /// <summary>
        /// Both lists start empty rather than null, so code such as BarcodeSQLRule.RunTestQuery can
        /// enumerate InputVariables on a new rule.
        /// </summary>
        public BaseBarcodeProcessingRule()
        {
            InputVariables = new ObservableCollection<BarcodeVariable>();
            OutputVariables = new ObservableCollection<BarcodeVariable>();
        }

        private string _name { get; set; }
        public string Name
        {
            get { return _name; }
            set { _name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name))); }
        }

        public bool Calculated { get; set; }
        private bool _enabled;
        public bool Enabled { get { return _enabled; } set { _enabled = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Enabled))); } }


        private bool _stopProcessingNextOnFailure;
        public bool StopProcessingNextOnFailure { get { return _stopProcessingNextOnFailure; } set { _stopProcessingNextOnFailure = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StopProcessingNextOnFailure))); } }

        public BarcodeRuleTypeEnum RuleType { get; set; }

        private ObservableCollection<BarcodeVariable> _inputVariables;
        /// <summary>
        /// Replacing the list raises PropertyChanged for InputVariables. Adding or removing items
        /// raises only the collection's own CollectionChanged.
        /// </summary>
        public ObservableCollection<BarcodeVariable> InputVariables { get { return _inputVariables; } set { _inputVariables = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InputVariables))); } }

        private ObservableCollection<BarcodeVariable> _outputVariables;

        public ObservableCollection<BarcodeVariable> OutputVariables { get { return _outputVariables; } set { _outputVariables = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OutputVariables))); } }

        /// <summary>
        /// Set by each subclass constructor, for example Single input and Many outputs for
        /// BarcodeRegexRule. Nothing here compares them with the actual list sizes.
        /// </summary>
        public AllowedBarcodeVariablesCountEnum AllowedInputVariables { get; set; }
        public AllowedBarcodeVariablesCountEnum AllowedOutputVariables { get; set; }

        private bool _isBeingDragged;
        public bool IsBeingDragged { get { return _isBeingDragged; } set { _isBeingDragged = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBeingDragged))); } }

        private bool _isBeingDraggedOver;
        public bool IsBeingDraggedOver { get { return _isBeingDraggedOver; } set { _isBeingDraggedOver = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBeingDraggedOver))); } }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
