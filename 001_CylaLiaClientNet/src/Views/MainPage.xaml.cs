/*
 * Wires the page's view model into the Splat service locator. On the first appearance it registers
 * the page layout and a fresh controller built from the named UI elements, sets the quantity-field
 * font size from a config flag, and prepares the progress-bar animations. It then runs the
 * presenter's app initialization on a background thread while the progress bar runs and a global
 * flag is set, and loads the main view only if that initialization returned true. Back presses are
 * consumed, and each size allocation is copied into a shared dimensions singleton.
 */
using CommunityToolkit.Mvvm.Messaging;
using CylaLia.Client.Net.Factory;
using CylaLia.Client.Net.Presenters;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.Views.Dimensions;
using CylaLia.Client.Net.ViewModels;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui.Layouts;
using NLog;
using Splat;

namespace CylaLia.Client.Net.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MainPage : ContentPage
{
    private static Logger log = LogManager.GetLogger("MainPage");
    private MainPageViewModel ViewModel;
    /// <summary>
    /// Set only after both initialization steps complete, so later appearances of the page skip
    /// them.
    /// </summary>
    private bool DataLoaded;

    public MainPage(INavigation navigation)
    {
        InitializeComponent();
        this.ViewModel = new MainPageViewModel(navigation);
        this.BindingContext = ViewModel;
        // Registered as a constant, so any code that resolves MainPageViewModel from the locator
        // gets this instance.
        Splat.Locator.CurrentMutable.RegisterConstant(this.ViewModel, typeof(MainPageViewModel));
    }

    protected override async void OnAppearing()
    {
      
        base.OnAppearing();

        if (!DataLoaded)
        {
            await InitUI();
            await InitializeCtApp();
            DataLoaded = true;
        }

    }
    private async Task InitUI()
    {
        // Removing any earlier registration first means the locator hands out this page's
        // MainLayout, not a stale one.
        if (Splat.Locator.Current.GetService<VerticalStackLayout>() != null)
        {
            Splat.Locator.CurrentMutable.UnregisterCurrent<VerticalStackLayout>();
        }
        Splat.Locator.CurrentMutable.RegisterConstant(this.MainLayout, typeof(VerticalStackLayout));

        var mainPageController = Splat.Locator.Current.GetService<MainPageController>();
        if (mainPageController != null)
        {
            Splat.Locator.CurrentMutable.UnregisterCurrent<MainPageController>();
        }
        // Built from this page's own elements, and its bottom bar stays hidden until later code
        // shows it.
        mainPageController = new MainPageController(this.HeaderLayout, this.BottomBarGrid, this.ToolTipBar, MainLayout, MainGrid, MyScrollView);
        mainPageController.SetBottomBarVisibility(false);
        Splat.Locator.CurrentMutable.RegisterConstant(mainPageController, typeof(MainPageController));

        if (SettingsManager.GetConfigAppSettingsBoolValue("BiggerQtyField"))
        {
            // Overwrites an app-wide resource, so every element reading defaultFontSizeQtyField is
            // affected, not just this page.
            Application.Current.Resources["defaultFontSizeQtyField"] = Application.Current.Resources["doubleFontSize"];
        }
        else
        {
            Application.Current.Resources["defaultFontSizeQtyField"] = Application.Current.Resources["defaultFontSize"];
        }

        // The lower bound runs from -0.4 to 1 and the upper bound from 0 to 1.4, so each range
        // goes 0.4 past 0..1 at opposite ends.
        var animDown = new Microsoft.Maui.Controls.Animation((v)=> 
        {
            this.MainProgressBar.LowerRangeValue = (float)v;
        }, 
        -0.4, 1);

        var animUp = new Microsoft.Maui.Controls.Animation((v) => 
        {
            this.MainProgressBar.UpperRangeValue = (float)v;
        }, 0, 1.4);

        mainPageController.SetProgressBarAnimations(animDown, animUp);
    }
    private async Task InitializeCtApp()
    {
        await MainThread.InvokeOnMainThreadAsync(ProgressBarController.StartProgressBar);

        var presenter = Splat.Locator.Current.GetService<MainPagePresenter>();

        // The flag is cleared in finally, so it is reset even when initialization throws.
        GlobalTaskLock.TaskInRun = true;
        bool initResult = false;
        try
        {
          // initResult is only set inside the lambda; if the call throws, it stays false and
          // LoadMainPageView is skipped.
          await Task.Run(() => { initResult = presenter.InitializeCtApp(); });

        }
        catch (Exception ex)
        {
            log.Error(ex, ex.Message);
        }
        finally
        {
            GlobalTaskLock.TaskInRun = false;
            await MainThread.InvokeOnMainThreadAsync(ProgressBarController.StopProgressBar);
        }
        if (initResult)
        {
            presenter.LoadMainPageView();
        }
    }
    protected override bool OnBackButtonPressed()
    {
        // Returning true marks the press as handled, so the page is not popped.
        return true;
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        MainPageDimensions dims = MainPageDimensions.Instance;

        // Each layout pass overwrites the singleton's size, so readers see the latest allocation.
        dims.Height = height;
        dims.Width = width;

    }
}
