/*
 * Holds one date for a bound date picker and raises PropertyChanged on every assignment, even when
 * the same date is set again; SetTodayCommand replaces it with the current local date and time.
 */
namespace CylaLia.Client.Net.ViewModels;

using System;
using System.ComponentModel;
using System.Windows.Input;

using CylaLia.Client.Net.Models.Barcoder.FormData;

using Microsoft.Maui.Controls;
public class CT_DatePickerViewModel : INotifyPropertyChanged
{
    #region Fields

    private DateTime _value;

    #endregion Fields

    #region Properties

    public DateTime Value
    {
        get => _value;
        set
        {
            _value = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
        }
    }

    #endregion Properties

    #region Commands
    public ICommand SetTodayCommand
    {
        // Each read of the property builds a new Command, so two reads return two distinct
        // instances.
        get => new Command(this.SetTodayMethod);
    }
    private void SetTodayMethod() {
        Value = DateTime.Now;
    }
    #endregion Commands
    #region Events
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion Events
}
