/*
 * Drives the page that tests a decoder against a typed barcode. RunTestCommand sends the decoder's
 * Code and the Barcode text to BarcoderService.RunTest, then shows the returned outputs and
 * errors. InsertGSSeparatorCommand inserts the scanner group separator character into Barcode at
 * CurrentCursorPosition. That value must therefore match the editor's cursor for the character to
 * land where the user is typing.
 */
using CommunityToolkit.Mvvm.Input;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Services;
using CylaLia.Client.Net.Views.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Splat;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
namespace CylaLia.Client.Net.ViewModels.Barcoder;

public class BarcoderTestViewModel : INotifyPropertyChanged
{
    public Microsoft.Maui.Controls.INavigation Navigation;
    private Models.Barcoder.BarcodeDecoderHeader _decoder;
    private ObservableCollection<Models.Barcoder.BarcodeVariable> _allOutputs;
    private IMessage MessageDialog { get; set; }

    public Models.Barcoder.BarcodeDecoderHeader Decoder
    {
        get => _decoder;
        set
        {
            _decoder = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Decoder)));
        }
    }

    public ObservableCollection<Models.Barcoder.BarcodeVariable> AllOutputs
    {
        get => _allOutputs;
        set
        {
            _allOutputs = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AllOutputs)));
        }
    }

    private ObservableCollection<string> _testErrors;
    public ObservableCollection<string> TestErrors
    {
        get => _testErrors;
        set
        {
            _testErrors = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TestErrors)));
        }
    }

    private string _barcode;
    public string Barcode
    {
        get => _barcode;
        set
        {
            _barcode = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Barcode)));
        }
    }

    private int _currentCursorPosition;
    public int CurrentCursorPosition
    {
        get => _currentCursorPosition;
        set
        {
            _currentCursorPosition = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentCursorPosition)));
        }
    }

    public IRelayCommand InsertGSSeparatorCommand { get; }
    public IAsyncRelayCommand BackCommand { get; }
    public IAsyncRelayCommand RunTestCommand { get; }

    public BarcoderTestViewModel(Microsoft.Maui.Controls.INavigation navigation, Models.Barcoder.BarcodeDecoderHeader decoder)
    {
        this.Navigation = navigation;
        // Decoder is stored in the field, so no PropertyChanged is raised for it here. Barcode
        // starts empty, so RunTestMethod reports an error instead of testing, and
        // InsertGSSeparator has a non-null string to insert into.
        _decoder = decoder;
        MessageDialog = Locator.Current.GetService<IMessage>();

        BackCommand = new AsyncRelayCommand(BackMethod);
        RunTestCommand = new AsyncRelayCommand(RunTestMethod);
        InsertGSSeparatorCommand = new RelayCommand<object>(InsertGSSeparator);
        Barcode = string.Empty;
    }

    /// <summary>
    /// Rejects an empty barcode before creating the service. After the test, a non-empty message is
    /// shown as an error and the result is dropped. A null result without a message changes
    /// nothing.
    /// </summary>
    private async Task RunTestMethod()
    {
        if (string.IsNullOrEmpty(Barcode))
        {
            await MessageDialog.ShowMessageWindow("Error", "Barcode cannot be empty", "OK", Navigation);
            return;
        }

        BarcoderService service = new Services.BarcoderService();
        string message = string.Empty;
        var result = service.RunTest(Decoder.Code, Barcode, out message);

        if (!string.IsNullOrEmpty(message))
        {
            await MessageDialog.ShowMessageWindow("Error", message, "OK", Navigation);
            return;
        }

        if (result == null)
        {
            return;
        }

        // Both lists are replaced with new collections rather than updated in place. Each
        // replacement raises PropertyChanged once, so bound views pick up the new lists.
        AllOutputs = new ObservableCollection<Models.Barcoder.BarcodeVariable>(result.Results);
        TestErrors = new ObservableCollection<string>(result.Errors);
    }

    /// <summary>
    /// Pops the test page on the main thread and leaves the decoder as it was.
    /// </summary>
    private async Task BackMethod()
    {
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            return Navigation.PopAsync();
        });
    }

    /// <summary>
    /// Inserts the separator at CurrentCursorPosition. For example, Barcode 0110 with position 2
    /// becomes 01, the separator, then 10. string.Insert throws if the position is negative or
    /// beyond the text length. This method does not move CurrentCursorPosition.
    /// </summary>
    private void InsertGSSeparator(object controlToFocus)
    {
        char sep = (char)ServerConnectionHeaders.Instance.ScannerGroupSeparator;
        string tmpbarcode = Barcode;
        tmpbarcode = tmpbarcode.Insert(CurrentCursorPosition, sep.ToString());
        Barcode = tmpbarcode;

        // The command parameter is the editor to refocus after the button press. Any other object,
        // or null, is ignored.
        var entry = controlToFocus as CT_Editor;
        if (entry is not null)
        {
            entry.Focus();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
}
