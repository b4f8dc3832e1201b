/*
 * SQL processing rule that holds a token, a query text and the last test result, and is declared
 * to accept many input and many output variables. RunTestQuery first checks that every input
 * variable has a test value. It then hands the whole rule to a new BarcoderService and keeps the
 * returned text only when no message comes back.
 */
using CylaLia.Client.Net.Models.Barcoder.Enums;
using CylaLia.Client.Net.Services;
using CylaLia.Client.Net.Tools;
using NLog;
using System.Linq;

namespace CylaLia.Client.Net.Models.Barcoder
{
    public class BarcodeSQLRule : BaseBarcodeProcessingRule
    {

        public BarcodeSQLRule(string token, string query)
        {
            RuleType = BarcodeRuleTypeEnum.SQL;
            _token = token;
            _query = query;
            AllowedInputVariables = AllowedBarcodeVariablesCountEnum.Many;
            AllowedOutputVariables = AllowedBarcodeVariablesCountEnum.Many;
        }


        private string _token;
        public string Token
        {
            get { return _token; }
            set { _token = value; }
        }


        private string _query;
        public string Query
        {
            get { return _query; }
            set { _query = value; }
        }

        private string _queryResult;
        public string QueryResult
        {
            get { return _queryResult; }
            set { _queryResult = value; }
        }

        /// <summary>
        /// The message and QueryResult are cleared first, so a failed run does not leave an earlier
        /// result visible. With no input variables, the check finds nothing missing and the query
        /// runs.
        /// </summary>
        internal void RunTestQuery(out string msg)
        {
            msg = string.Empty;
            QueryResult = string.Empty;
            // A null or empty TestValue on any input variable stops the run with a message before
            // the service is called.
            var notValid = InputVariables.Where(v => string.IsNullOrEmpty(v.TestValue)).FirstOrDefault();
            if (notValid != null)
            {
                msg = "Not all input variables have assigned value";
                return;
            }
            var service = new BarcoderService();
            string res = service.RunTestQuery(this, out msg);
            // Any non-empty msg from the service counts as a failure, and the returned string is
            // discarded.
            if (string.IsNullOrEmpty(msg))
            {
                QueryResult = res;
            }
        }
    }
}
