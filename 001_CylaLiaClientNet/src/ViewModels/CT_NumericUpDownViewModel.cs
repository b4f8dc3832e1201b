/*
 * Backs a numeric up/down control: the two commands move Value by Step and clamp to the bound
 * instead of overshooting. Defaults are step 1, minimum 0 and maximum decimal.MaxValue, and the
 * internal setters restrict changes to this assembly. StrValue, font size and corner radius are
 * plain notifying properties with no link to Value.
 */
namespace CylaLia.Client.Net.ViewModels;

using System.ComponentModel;
using System.Windows.Input;

using Microsoft.Maui.Controls;

using Splat;

public class CT_NumericUpDownViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    public decimal Minimum { get; internal set; }
    public decimal Maximum { get; internal set; }

    public int DecimalPlaces { get; internal set; }

    public decimal Step { get; internal set; }
    private decimal _value {get;set;}
    public decimal Value
    {
        get => _value;
        set
        {
            _value = value;
            PropertyChanged?.Invoke(this,new PropertyChangedEventArgs(nameof(Value)));
        }
    }

    private string _strValue {get;set;}
    public string StrValue
    {
        get => _strValue;
        set
        {
            _strValue = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StrValue)));
        }
    }

    private double _EntryFontSize { get; set; }
    public double EntryFontSize
    {
        get => _EntryFontSize;
        set
        {
            _EntryFontSize = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EntryFontSize)));
        }
    }

    private int _ButtonCornerRadius { get; set; }
    public int ButtonCornerRadius
    {
        get => _ButtonCornerRadius;
        set
        {
            _ButtonCornerRadius = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ButtonCornerRadius)));
        }
    }

    public ICommand IncreaseValueCommand {
        get => new Command(this.IncreaseValue);
    }

    public ICommand DecreaseValueCommand {
        get => new Command(this.DecreaseValue);
    }

    public CT_NumericUpDownViewModel()
    {
        Step = 1m;
        Minimum = 0m;
        Maximum = decimal.MaxValue;
    }

    private void IncreaseValue() {
        // Comparing with Maximum - Step instead of computing Value + Step keeps the test from
        // overflowing near decimal.MaxValue. With step 1 and maximum 10, a value of 9.5 exceeds 9
        // and snaps to 10, while 8 becomes 9.
        if (Step > 0 ? Value > Maximum - Step : Value < Minimum - Step) {
            Value = Maximum;
            return;
        }

        Value += Step;
    }

    private void DecreaseValue() {
        // Same pattern downward: with step 1 and minimum 0, a value of 0.5 is below 1 and snaps to
        // 0, while 3 becomes 2.
        if (Step > 0 ? Value < Minimum + Step : Value > Maximum + Step) {
            Value = Minimum;
            return;
        }

        Value -= Step;
    }
}
