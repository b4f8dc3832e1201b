/*
 * Replace processing rule that stores the text to find and its replacement, declared as
 * single-input and single-output.
 */
using CylaLia.Client.Net.Models.Barcoder.Enums;
using CylaLia.Client.Net.Tools;
using NLog;
using System;

namespace CylaLia.Client.Net.Models.Barcoder
{
    public class BarcodeReplaceRule : BaseBarcodeProcessingRule
    {
        /// <summary>
        /// Both values are stored as given, null included; nothing here checks them.
        /// </summary>
        public BarcodeReplaceRule(string oldvalue, string newvalue)
        {
            RuleType = BarcodeRuleTypeEnum.Replace;
            _oldValue = oldvalue;
            _newValue = newvalue;
            AllowedInputVariables = AllowedBarcodeVariablesCountEnum.Single;
            AllowedOutputVariables = AllowedBarcodeVariablesCountEnum.Single;
        }


        private string? _oldValue;
        /// <summary>
        /// OldValue and NewValue pass straight through to their backing fields, and no change
        /// notification is raised for either.
        /// </summary>
        public string OldValue
        {
            get { return _oldValue; }
            set { _oldValue = value; }
        }

        private string? _newValue;
        public string NewValue
        {
            get { return _newValue; }
            set { _newValue = value; }
        }
    }
}
