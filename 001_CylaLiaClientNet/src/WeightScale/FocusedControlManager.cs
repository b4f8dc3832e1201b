namespace CylaLia.Client.Net.WeightScale
{
    /// <summary>
    /// Remembers which form control had focus last, by its CT name, so that a scan or a scale
    /// reading can be written into it.
    /// </summary>
    public class FocusedControlManager
    {
        private static FocusedControlManager _manager;

        public static FocusedControlManager Manager
        {
            get
            {
                if (_manager == null)
                {
                    _manager = new FocusedControlManager();
                }
                return _manager;
            }
        }

        public string LastFocusedControlName { get; set; }
    }
}
