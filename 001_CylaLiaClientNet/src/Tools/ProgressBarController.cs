/*
 * Shows or hides the progress bar through the MainPageController resolved from Splat's locator,
 * and starts or stops its animations with it.
 */
using CylaLia.Client.Net.Factory;
using Splat;
using System;
using System.Threading.Tasks;

namespace CylaLia.Client.Net.Tools
{
    public static  class ProgressBarController
    {
        public static readonly string LowerAnimationName = "pbLowerAnimation";
        public static readonly string UpperAnimationName = "pbUpperAnimation";

        public static async Task StartProgressBar()
        {
            var c = Locator.Current.GetService<MainPageController>();
            c.SetProgressBarVisible(true);
            c.StartProgressBarAnimations();
                
            // The 10 ms delay returns an unfinished task, so an awaiting caller yields briefly
            // after the change.
            await Task.Delay(10);
        }

        public static async Task StopProgressBar()
        {
            var c = Locator.Current.GetService<MainPageController>();
            c.SetProgressBarVisible(false);
            c.StopProgressBarAnimations();
           
            await Task.Delay(10);
        }
    }
}
