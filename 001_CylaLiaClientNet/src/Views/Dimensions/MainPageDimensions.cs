/*
 * A lazily created shared object holding a height and width, both zero until code assigns them.
 */
namespace CylaLia.Client.Net.Views.Dimensions
{
    public class MainPageDimensions
    {
        private static MainPageDimensions _dimensions;

        public static MainPageDimensions Instance
        {
            get
            {
                if (_dimensions == null)
                {
                    _dimensions = new MainPageDimensions();
                }
                return _dimensions;
            }
        }

        /// <summary>
        /// Being internal, code in the same assembly can still create instances separate from
        /// Instance.
        /// </summary>
        internal MainPageDimensions()
        {

        }

        public double Height { get; set; }
        public double Width { get; set; }

    }
}
