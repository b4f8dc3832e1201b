/*
 * Holds the state of the form being shown, plus a shared tracker telling whether the secret key is
 * currently held down.
 */
namespace CylaLia.Client.Net.Models.Barcoder.FormData
{
    public class CurrentFormData
    {
        public CylaLia.Client.Net.Models.Enums.TransactionWMS WMSTransaction { get; set; }
        /// <summary>
        /// Combines workflow and step names, for example Receive and Scan give [Receive][Scan]; a
        /// null name leaves its brackets empty.
        /// </summary>
        public string WMSFormId => $"[{WorkflowName}][{WorkflowStepName}]";
        public string WorkflowName { get; set; }
        public string WorkflowStepName { get; set; }
        public CylaLia.Client.Net.CTBusinessItem.BusinessItem BItem { get; set; }
        public IEnumerable<SimpleDataObject> BOProperties { get; set; }

        public string ScannerSupportedSegmentsUrl { get; set; }
        public string FirstScannerActionURL { get; set; }


    }

    public class SimpleDataObject
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class SecretMode
    {
        private SecretMode() { }

        private const string SECRET_KEY = "LCtrl";
        private static SecretMode _secretMode;
        /// <summary>
        /// Created lazily on first access and shared afterwards.
        /// </summary>
        public static SecretMode Instance
        {
            get
            {
                if (_secretMode == null)
                {
                    _secretMode = new SecretMode();
                }
                return _secretMode;
            }
        }

        public void RegisterKeyDown(string key)
        {
            // Pressing any other key clears the flag, so it stays set only while the secret key
            // was the last key pressed.
            if (key.Equals(SECRET_KEY, StringComparison.InvariantCultureIgnoreCase))
            {
                IsSecretKeyHolding = true;
            }
            else
            {
                IsSecretKeyHolding = false;
            }
        }

        public void RegisterKeyUp(string key)
        {
            // Releasing any key clears the flag, whichever key it is.
            IsSecretKeyHolding = false;
        }

        public bool IsSecretKeyHolding { get; set; }

        public bool AllowSecretMode { get; set; }
    }
}
