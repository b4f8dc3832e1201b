/*
 * Regexp processing rule that keeps one pattern string and is declared to take a single input
 * variable and to allow many output variables.
 */
using CylaLia.Client.Net.Models.Barcoder.Enums;
using CylaLia.Client.Net.Tools;
using NLog;
using System;

namespace CylaLia.Client.Net.Models.Barcoder
{
    public class BarcodeRegexRule : BaseBarcodeProcessingRule
    {
        public BarcodeRegexRule(string pattern)
        {
            RuleType = BarcodeRuleTypeEnum.Regexp;
            _pattern = pattern;
            AllowedInputVariables = AllowedBarcodeVariablesCountEnum.Single;
            AllowedOutputVariables = AllowedBarcodeVariablesCountEnum.Many;
        }


        private string _pattern;
        /// <summary>
        /// Pattern and Ptext both read and write the same _pattern field, so a write through either
        /// is seen by both. Neither raises PropertyChanged.
        /// </summary>
        public string Pattern
        {
            get { return _pattern; }
            set { _pattern = value; }
        }


        public string Ptext
        {
            get { return _pattern; }
            set { _pattern = value; }
        }
    }
}
