/*
 * Backs a modal calculator page with two jobs: a four-function calculator driven by button text,
 * and a unit-of-measure converter whose units come from the server for one item. Digits build up
 * in CalcResult. Each operator folds that entry into _result using the operation pressed before
 * it, and OperationText shows the running value. CalculateUoM also writes its answer into _result,
 * so whichever of the two ran last supplies the number that Add or Copy pass to the
 * RefreshQuantity callback before the page is popped. The opener sets ItemCode, UomType,
 * ItemUomCode and RefreshQuantity before calling LoadUoMData.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.Converters;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Models.Enums;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Splat;
namespace CylaLia.Client.Net.ViewModels;

public class CalculatorViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Each bound property raises PropertyChanged on every set, even when the value does not
    /// change, so the view rereads it each time.
    /// </summary>
    public ObservableCollection<UoMData> UomsFrom { get => _uomsFrom; set { _uomsFrom = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UomsFrom))); } }
    public UoMData UomFromSelected { get => _uomFromSelected; set { _uomFromSelected = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UomFromSelected))); } }
    public ObservableCollection<UoMData> UomsTo { get => _uomsTo; set { _uomsTo = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UomsTo))); } }
    public UoMData UomToSelected { get => _uomToSelected; set { _uomToSelected = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UomToSelected))); } }
    private ObservableCollection<UoMData> _uomsFrom;
    private UoMData _uomFromSelected;
    private ObservableCollection<UoMData> _uomsTo;
    private UoMData _uomToSelected;

    private INavigation Navigation { get; set; }

    /// <summary>
    /// The operator pressed last, held until the next operator or '=' arrives, when CalculateResult
    /// applies it. None is the starting state and Clear the state after ClearMethod; in both, the
    /// next entry simply becomes the total.
    /// </summary>
    private enum OperationEnum { Add, Substract, Multiply, Divide, Result, None, Clear }
    private OperationEnum _lastoperation = OperationEnum.None;


    public string OperationText { get => _operationText; set { _operationText = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OperationText))); } }
    public string CalcResult { get => _calcResult; set { _calcResult = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CalcResult))); } }
    public double UoMQty { get => _uomQty; set { _uomQty = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UoMQty))); } }
    public string UomConversionResult { get => _uomConversionResult; set { _uomConversionResult = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UomConversionResult))); } }
    string _operationText;
    string _calcResult;
    double _uomQty;
    string _uomConversionResult;


    /// <summary>
    /// Running total of the calculator, also overwritten by each UoM conversion; ReturnResult reads
    /// it.
    /// </summary>
    double _result;

    public event PropertyChangedEventHandler PropertyChanged;

    public CalculatorViewModel()
    {
        // Resolved from the Splat locator; Back uses it to pop this modal page.
        Navigation = Locator.Current.GetService<INavigation>()!;
        UomsFrom = [];
        UomsTo = [];
        CalcResult = string.Empty;
        OperationText = string.Empty;

    }

    public ICommand BackCommand
    {
        get
        {
            return new Command(Back);
        }
    }
    /// <summary>
    /// The pressed Button itself is the command parameter, and its Text chooses the action in
    /// CalCButtonClick.
    /// </summary>
    public ICommand CalcButtonCommand
    {
        get
        {
            return new Command<Button>(CalCButtonClick);
        }
    }
    public ICommand ClearButtonCommand
    {
        get
        {
            return new Command(() => ClearMethod());
        }
    }
    public ICommand AddCommand
    {
        get
        {
            return new AsyncRelayCommand(AddMethod);
        }
    }
    public ICommand CopyCommand
    {
        get
        {
            return new AsyncRelayCommand(CopyMethod);
        }
    }
    public ICommand CalculateUoMCommand
    {
        get
        {
            return new Command(CalculateUoM);
        }
    }

    public string ItemCode { get => itemCode; set { itemCode = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ItemCode))); } }
    public string UomType { get => uomType; set { uomType = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UomType))); } }

    /// <summary>
    /// Set by the opener. ReturnResult calls it with the number, whether Add or Copy was pressed,
    /// and QtyPropertyName. When it is left null, the page only closes.
    /// </summary>
    public Func<double, CalculatorOperationAfterCloseEnum,string, Task> RefreshQuantity
    {
        get;
        internal set;
    }

    public string ItemUomCode { get; set; }

    public string QtyPropertyName { get; internal set; }
    private string itemCode;
    private string uomType;


    /// <summary>
    /// Pops the page on the main thread; because the method is async void, its caller carries on
    /// without waiting for the pop to finish.
    /// </summary>
    private async void Back()
    {
        await MainThread.InvokeOnMainThreadAsync(() => Navigation.PopModalAsync());
    }
    /// <summary>
    /// Puts a scanned number into the entry as if it had been typed, so the next operator or '='
    /// uses it like keyed digits.
    /// </summary>
    public void SetValuesFromScanner(double valueToSet)
    {
        CalcResult = valueToSet.ToString();
    }

    public void LoadUoMData()
    {

        // ItemCode and UomType are escaped into the query, with null sent as empty. Any status
        // other than 200 returns with both lists untouched, and new entries are appended to
        // whatever the lists already hold.
        var result = Locator.Current.GetService<ServerConnection>()!.Get($"api/items/uoms/?itemCode={Uri.EscapeDataString(ItemCode ?? string.Empty)}&uomType={Uri.EscapeDataString(UomType ?? string.Empty)}");
        if (result.StatusCode != System.Net.HttpStatusCode.OK)
        {
            return;
        }
        SimpleBusinessItem[] uoms = JsonSerializer.Deserialize<SimpleBusinessItem[]>(result.ResponseContent)!;
        // Taken when any entry has a negative UomEntry. The target list then gets only the entry
        // whose UomEntry is -3, or every entry when none has it, and the source list is picked by
        // UomType below. Otherwise each entry with a non-empty UomCode goes into both lists as the
        // same UoMData object.
        if (uoms.Count(uom => uom.Header.GetValue<int>("UomEntry") < 0) > 0)
        {
            var inv = uoms.FirstOrDefault(uom => uom.Header.GetValue<int>("UomEntry") == -3);
            if (inv == null)
            {
                // no Inventory Uom
                foreach (var jsonUom in uoms)
                {
                    var uOMData = new UoMData()
                    {
                        UoMCode = jsonUom.Header["UomCode"]?.ToString(),
                        AltQty = jsonUom.Header.GetValue<double>("AltQty"),
                        BaseQty = jsonUom.Header.GetValue<double>("BaseQty")
                    };
                    UomsTo.Add(uOMData);
                }
            }
            else
            {
                var uOMData = new UoMData()
                {
                    UoMCode = inv.Header["UomCode"]?.ToString(),
                    AltQty = inv.Header.GetValue<double>("AltQty"),
                    BaseQty = inv.Header.GetValue<double>("BaseQty")
                };
                UomsTo.Add(uOMData);
            }


            // UomType "P", in any case, keeps only the entry with UomEntry -2 as the source, and
            // "S" keeps only the -1 entry. Either one falls back to every entry when that entry is
            // missing, and any other or empty UomType takes all entries with a non-empty UomCode.
            if (!string.IsNullOrEmpty(UomType) && UomType.Equals("P", StringComparison.InvariantCultureIgnoreCase))
            {
                var prod = uoms.FirstOrDefault(uom => uom.Header.GetValue<int>("UomEntry") == -2);

                if (prod == null)
                {
                    foreach (var jsonUom in uoms)
                    {
                        var uOMData = new UoMData()
                        {
                            UoMCode = jsonUom.Header["UomCode"]?.ToString(),
                            AltQty = jsonUom.Header.GetValue<double>("AltQty"),
                            BaseQty = jsonUom.Header.GetValue<double>("BaseQty")
                        };
                        UomsFrom.Add(uOMData);
                    }
                }
                else
                {
                    var uOMData = new UoMData()
                    {
                        UoMCode = prod.Header["UomCode"]?.ToString(),
                        AltQty = prod.Header.GetValue<double>("AltQty"),
                        BaseQty = prod.Header.GetValue<double>("BaseQty")
                    };
                    UomsFrom.Add(uOMData);
                }
            }
            else if (!string.IsNullOrEmpty(UomType) && UomType.Equals("S", StringComparison.InvariantCultureIgnoreCase))
            {
                var salUom = uoms.FirstOrDefault(uom => uom.Header.GetValue<int>("UomEntry") == -1);
                if (salUom == null)
                {
                    foreach (var jsonUom in uoms)
                    {
                        var uOMData = new UoMData()
                        {
                            UoMCode = jsonUom.Header["UomCode"]?.ToString(),
                            AltQty = jsonUom.Header.GetValue<double>("AltQty"),
                            BaseQty = jsonUom.Header.GetValue<double>("BaseQty")
                        };
                        UomsFrom.Add(uOMData);
                    }
                }
                else
                {
                    var uOMData = new UoMData()
                    {
                        UoMCode = salUom.Header["UomCode"]?.ToString(),
                        AltQty = salUom.Header.GetValue<double>("AltQty"),
                        BaseQty = salUom.Header.GetValue<double>("BaseQty")
                    };
                    UomsFrom.Add(uOMData);
                }
            }
            else
            {
                foreach (var jsonUom in uoms)
                {
                    if (!string.IsNullOrEmpty(jsonUom.Header.GetValue<string>("UomCode")))
                    {
                        var uOMData = new UoMData()
                        {
                            UoMCode = jsonUom.Header["UomCode"]?.ToString(),
                            AltQty = jsonUom.Header.GetValue<double>("AltQty"),
                            BaseQty = jsonUom.Header.GetValue<double>("BaseQty")
                        };
                        UomsFrom.Add(uOMData);
                    }
                }
            }
        }
        else
        {
            foreach (var jsonUom in uoms)
            {
                if (!string.IsNullOrEmpty(jsonUom.Header.GetValue<string>("UomCode")))
                {
                    var uOMData = new UoMData()
                    {
                        UoMCode = jsonUom.Header["UomCode"]?.ToString(),
                        AltQty = jsonUom.Header.GetValue<double>("AltQty"),
                        BaseQty = jsonUom.Header.GetValue<double>("BaseQty")
                    };
                    UomsFrom.Add(uOMData);
                    UomsTo.Add(uOMData);   
                }

            }
        }

        // Both default to the first entry of their lists; the target is the item's own unit
        // (ItemUomCode, matched without regard to case) when the list has it.
        if (UomsFrom.Any())
        {
            UomFromSelected = UomsFrom.FirstOrDefault();
        }
        if (UomsTo.Any())
        {
            UomToSelected = UomsTo.FirstOrDefault(x => x.UoMCode.Equals(ItemUomCode ?? string.Empty, StringComparison.InvariantCultureIgnoreCase)) ?? UomsTo.FirstOrDefault();
        }
    }


    private void ClearDigits()
    {
        CalcResult = string.Empty;
    }
    /// <summary>
    /// Dispatches on the button label. An operator parses the current entry, using 0 when the entry
    /// is empty, folds it into _result with the operation pressed before, records itself as the new
    /// pending operation and empties the entry.
    /// </summary>
    private void CalCButtonClick(Button btn)
    {
        String operation = btn.Text;
        double digit = 0;
        if (!string.IsNullOrEmpty(CalcResult))
        {
            digit = NumberParser.ParseToDouble(CalcResult);
        }

        // Trace of 5 + 3 =. With '+', CalculateResult(0, 5) runs under None and gives 5, shown as
        // "5 + ". With '=', CalculateResult(5, 3) runs under Add and gives 8, shown in
        // OperationText while the entry is emptied.
        switch (operation)
        {
            case "+":
                _result = CalculateResult(_result, digit);
                OperationText = _result.ToString() + " + ";
                ClearDigits();
                _lastoperation = OperationEnum.Add;
                break;
            case "X":
                _result = CalculateResult(_result, digit);
                OperationText = _result.ToString() + " * ";
                ClearDigits();
                _lastoperation = OperationEnum.Multiply;
                break;
            case "/":
                // Dividing by 0 clears the entry and the operation text but leaves _result and the
                // pending operation unchanged, so the next entry is still applied to the earlier
                // total.
                if (digit == 0)
                {
                    OperationText = "";
                    ClearDigits();
                    break;
                }
                _result = CalculateResult(_result, digit);
                OperationText = _result.ToString() + " / ";
                ClearDigits();
                _lastoperation = OperationEnum.Divide;
                break;
            case "-":
                _result = CalculateResult(_result, digit);
                OperationText = _result.ToString() + " - ";
                ClearDigits();
                _lastoperation = OperationEnum.Substract;
                break;
            // After '=' the entry is left empty, so a following operator sees 0 and the Result
            // case keeps the total: 8 then '+' stays 8. Typing a number first replaces the total
            // instead.
            case "=":
                _result = CalculateResult(_result, digit);
                _lastoperation = OperationEnum.Result;
                OperationText = _result.ToString();
                CalcResult = _result.ToString();
                ClearDigits();
                break;
            case ".":
                // A decimal point on an empty entry becomes "0." so the entry always starts with a
                // digit; an entry that has a point already keeps its one point.
                if (string.IsNullOrEmpty(CalcResult))
                {
                    CalcResult += "0.";
                }
                else if (!CalcResult.Contains('.'))
                {
                    CalcResult += ".";
                }
                break;
            case "0":
            case "1":
            case "2":
            case "3":
            case "4":
            case "5":
            case "6":
            case "7":
            case "8":
            case "9":
                // A lone 0 is replaced rather than prefixed, so 0 then 7 gives "7", not "07". An
                // entry of "0." keeps its zero.
                if (CalcResult.Equals("0", StringComparison.InvariantCultureIgnoreCase))
                {
                    CalcResult = string.Empty;
                }
                CalcResult += operation;
                break;
        }
    }
    /// <summary>
    /// Applies the pending operation to the total and the new entry. A divisor of 0 leaves the
    /// result at 0. Under Result, a second value of 0 keeps first and any other value replaces it.
    /// None, Clear and any other state take second.
    /// </summary>
    private double CalculateResult(double first, double second)
    {
        var result = 0.0;
        try
        {
            switch (_lastoperation)
            {
                case OperationEnum.Add:
                    result = first + second;
                    break;
                case OperationEnum.Substract:
                    result = first - second;
                    break;
                case OperationEnum.Multiply:
                    result = first * second;
                    break;
                case OperationEnum.Divide:
                    if (second != 0)
                    {
                        result = first / second;

                    }
                    break;
                case OperationEnum.Result:
                    if (second == 0)
                    {
                        result = first;
                    }
                    else
                    {
                        result = second;
                    }

                    break;
                default:
                    result = second;
                    break;
            }
        }
        catch (OverflowException)
        {
            result = 0;
        }



        return result;
    }
    /// <summary>
    /// Resets the entry, the display text, the total and the pending operation. The Clear state
    /// makes the next operator take its entry as the new total. The UoM fields are left as they
    /// are.
    /// </summary>
    public void ClearMethod()
    {
        ClearDigits();
        OperationText = string.Empty;
        _result = 0;
        _lastoperation = OperationEnum.Clear;

    }

    public async Task AddMethod()
    {
        await ReturnResult(CalculatorOperationAfterCloseEnum.Add);
    }

    public async Task CopyMethod()
    {
        await ReturnResult(CalculatorOperationAfterCloseEnum.Copy);

    }

    private async Task ReturnResult(CalculatorOperationAfterCloseEnum operation)
    {
        // The total is used unless it is 0. In that case the typed entry is parsed, and a parse
        // that throws leaves 0, so a number typed with no operator pressed is still returned.
        var currentResult = _result;
        if (currentResult == 0 && !string.IsNullOrEmpty(CalcResult))
        {
            try
            {
                currentResult = NumberParser.ParseToDouble(CalcResult);

            }
            catch { }

        }
        if (RefreshQuantity != null)
        {
            await RefreshQuantity(currentResult, operation, QtyPropertyName);
        }
        // The page closes after the callback finishes, or at once when no callback is set.
        Back();

    }

    public void CalculateUoM()
    {
        // Nothing happens until both units are chosen and the quantity is non-zero.
        if (UomFromSelected == null || UomToSelected == null || UoMQty == 0)
        {
            return;
        }

        // The quantity goes to base units by the source's BaseQty/AltQty and from there to the
        // target by its AltQty/BaseQty. For example, from BaseQty 12 and AltQty 1 with UoMQty 2, to
        // BaseQty 6 and AltQty 1, gives (12/1)*2*(1/6) = 4.
        var result = (UomFromSelected.BaseQty / UomFromSelected.AltQty) * UoMQty * (UomToSelected.AltQty / UomToSelected.BaseQty);
        // The conversion is also stored in _result, so Add or Copy right after a conversion return
        // the converted quantity. A zero AltQty or BaseQty gives Infinity or NaN rather than an
        // exception, because the math is done in double.
        UomConversionResult = result.ToString();
        _result = result;
    }
}
