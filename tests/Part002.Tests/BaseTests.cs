/*
 * Checks the dorm app's runtime language switch and the error handling in its base view model. The
 * first test binds a label through TranslateExtension and reads a catalog entry, switches to
 * English and checks that both change, then restores Turkish. The second test reaches the
 * protected RunSafeAsync through a small subclass and checks the banner, the busy flag and scroll
 * requests for a silent and a non-silent failure.
 */
using OgrenciYurduTakipMobil.Extensions;
using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.ViewModels;
using Xunit;

namespace Part002.Tests;

public class BaseTests
{
    /// <summary>Turkish at start; after the switch English reaches Translate bindings and ErrorMessages; a missing key shows itself.</summary>
    [Fact]
    public void Language_switch_reaches_the_lookups_and_a_missing_key_shows_itself()
    {
        using var host = MauiHost.Host.Start("002");
        var label = host.OnUiThread(() =>
        {
            var l = new Label();
            l.SetBinding(Label.TextProperty, new TranslateExtension { Key = "StudentProfile_Title" }.ProvideValue(null!));
            return l;
        });
        var rooms = ComplaintCategoryCatalog.Categories[0];
        Assert.Equal(("Profilim", "Odalar hakkında"), (label.Text, rooms.Display));
        // The language is static and shared by later tests, so finally switches it back to Turkish
        // even when an assertion fails.
        try
        {
            host.OnUiThread(() => { LocalizationService.SetLanguage("en"); return 0; });
            Assert.Equal(("My profile", "About the rooms"), (label.Text, rooms.Display));
            // An unknown key comes back as the key itself.
            Assert.Equal("No_Such_Key", LocalizationService.GetString("No_Such_Key"));
        }
        finally
        {
            host.OnUiThread(() => { LocalizationService.SetLanguage("tr"); return 0; });
        }
    }

    sealed class Probe : BaseViewModel
    {
        /// <summary>
        /// Exposes the protected RunSafeAsync with showBusy on, so the test can check that the busy
        /// flag is cleared after a failure.
        /// </summary>
        public Task Run(Func<Task> work, bool silent) => RunSafeAsync(work, silent, showBusy: true);
    }

    /// <summary>A failing call shows as an error banner (and asks the page to scroll up) unless silent; busy is cleared either way.</summary>
    [Fact]
    public async Task RunSafeAsync_shows_a_failure_unless_silent()
    {
        var vm = new Probe();
        var scrolled = 0;
        vm.ScrollToTopRequested += (s, e) => scrolled++;
        Func<Task> fail = () => throw new HttpRequestException("Sunucuya ulaşılamadı.");
        await vm.Run(fail, silent: true);
        // A silent failure shows no banner and causes no scroll.
        Assert.Equal((false, false, 0), (vm.HasBanner, vm.IsBusy, scrolled));
        await vm.Run(fail, silent: false);
        // The exception's message becomes the banner text.
        Assert.Equal(("Sunucuya ulaşılamadı.", BaseViewModel.BannerSeverity.Error, false, 1), (vm.BannerText, vm.BannerKind, vm.IsBusy, scrolled));
    }
}
