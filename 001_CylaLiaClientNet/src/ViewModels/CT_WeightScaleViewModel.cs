/*
 * Backs a weight-scale panel that shows live net and gross readings and can copy them into an
 * input field on the page. The constructor loads the translated labels, subscribes WeightEvent to
 * the shared scale service and starts reading. Each reading then updates NetValue, GrossValue and
 * Unit. Dispose unsubscribes and stops reading, and it must be called to detach this object from
 * the shared service. Tare and Zero pass straight to the service, and Set opens the weight
 * selection page. The net and gross commands write into the control whose CT name matches the last
 * focused control. Every command does nothing while GlobalTaskLock.TaskInRun is set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.Translations;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.Views;
using CylaLia.Client.Net.Views.Controls;
using CylaLia.Client.Net.WeightScale;
using NLog;
using Splat;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CylaLia.Client.Net.ViewModels;
public class CT_WeightScaleViewModel: INotifyPropertyChanged, IDisposable
{
    private static Logger log = LogManager.GetLogger("CTWeightScale");
    private string lbNet;
    private string lbGross;
    private string unit;
    private string lbZero;
    private string lbTare;
    private string lbSet;
    private decimal netValue;
    private decimal grossValue;

    /// <summary>
    /// Holds the list reference passed to the constructor. GetActiveControl searches it by CT name.
    /// </summary>
    private List<View> controlsList;

    public string LbNet
    {
        get => lbNet;
        set
        {
            lbNet = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(LbNet)));
        }
    }

    public string LbGross
    {
        get => lbGross;
        set
        {
            lbGross = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(LbGross)));
        }
    }

    public string Unit
    {
        get => unit;
        set
        {
            unit = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Unit)));
        }
    }

    public string LbZero
    {
        get => lbZero;
        set
        {
            lbZero = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(LbZero)));
        }
    }

    public string LbTare
    {
        get => lbTare;
        set
        {
            lbTare = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(LbTare)));
        }
    }

    public string LbSet
    {
        get => lbSet;
        set
        {
            lbSet = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(LbSet)));
        }
    }

    public decimal NetValue
    {
        get => netValue;
        set
        {
            netValue = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(NetValue)));
        }
    }

    public decimal GrossValue
    {
        get => grossValue;
        set
        {
            grossValue = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(GrossValue)));
        }
    }

    private INavigation Navigation { get; set; }

    public CT_WeightScaleViewModel(List<View> controlsList)
    {
        LoadTranslationStrings();

        this.controlsList = controlsList;
        // The navigation service is resolved once here, and WeightSelectionAction uses it later.
        Navigation = Locator.Current.GetService<INavigation>();
        // This subscription keeps this object attached to the shared service until Dispose removes
        // it.
        WeightScaleManager.Manager.WeightScaleService.WeightReaded += this.WeightEvent;
        WeightScaleManager.Manager.WeightScaleService.StartRead();
        
    }
   
    private void LoadTranslationStrings()
    {
        this.LbNet = Translator.CurrentTranslator.Translate("Net");
        this.LbGross = Translator.CurrentTranslator.Translate("Gross");
        this.LbZero = Translator.CurrentTranslator.Translate("Zero");
        this.LbTare = Translator.CurrentTranslator.Translate("Tare");
        this.LbSet = Translator.CurrentTranslator.Translate("Set");
    }

    /// <summary>
    /// Values are assigned one by one. If a setter throws, the error is logged. Properties
    /// already assigned keep the new reading, and the later ones keep the previous reading.
    /// </summary>
    private void WeightEvent(string scaleId, WeightMeasurement e)
    {
        try
        {
            this.NetValue = e.NetWeight;
            this.GrossValue = e.GrossWeight;
            this.Unit = e.UoM;
        }
        catch (Exception ex)
        {
            log.Error(ex, ex.Message);
        }
    }

    public void Dispose()
    {
        // Dispose reverses the constructor in the same pair: it unsubscribes the handler, then
        // stops reading.
        WeightScaleManager.Manager.WeightScaleService.WeightReaded -= this.WeightEvent;
        WeightScaleManager.Manager.WeightScaleService.StopRead();
    }

    public System.Windows.Input.ICommand GrossCommand => new Microsoft.Maui.Controls.Command(GrossAction);
    public System.Windows.Input.ICommand GrossAddCommand => new Microsoft.Maui.Controls.Command(GrossAddAction);
    public System.Windows.Input.ICommand NetCommand => new Microsoft.Maui.Controls.Command(NetAction);
    public System.Windows.Input.ICommand NetAddCommand => new Microsoft.Maui.Controls.Command(NetAddAction);
    public System.Windows.Input.ICommand TareCommand => new Microsoft.Maui.Controls.Command(TareAction);
    public System.Windows.Input.ICommand ZeroCommand => new Microsoft.Maui.Controls.Command(ZeroAction);
    public System.Windows.Input.ICommand SetCommand => new Microsoft.Maui.Controls.Command(WeightSelectionAction);
    private void TareAction()
    {
        if (GlobalTaskLock.TaskInRun)
            return;

        // Only the lock is checked here. The tare itself is done by the service.
        WeightScaleManager.Manager.WeightScaleService.Tare();
        
    }

    private void ZeroAction()
    {
        if (GlobalTaskLock.TaskInRun)
            return;

        WeightScaleManager.Manager.WeightScaleService.Zero();
        
    }

    private async void WeightSelectionAction()
    {
        if (GlobalTaskLock.TaskInRun)
            return;

        // The page is pushed on the main thread, so the command still works if it is invoked from
        // another thread.
        await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() => Navigation.PushAsync(new SelectWeightPage()));
    }

    /// <summary>
    /// Returns null when no control name has been recorded. Otherwise each control's CTNameProperty
    /// is compared with the last focused name, ignoring letter case, and the first match is
    /// returned. For example, a focused name "qtyEntry" matches a control named "QTYENTRY". Returns
    /// null when nothing matches.
    /// </summary>
    private View? GetActiveControl()
    {
        var actControlName = FocusedControlManager.Manager.LastFocusedControlName;
        if(string.IsNullOrEmpty(actControlName))
            return null;
        

        foreach(var control in controlsList)
        {
            if(control.GetValue(CTControl.CTNameProperty)
                .ToString().Equals(actControlName, StringComparison.InvariantCultureIgnoreCase))
            {
                return control;
            }
        }

        return null;
    }
    /// <summary>
    /// A numeric up-down gets the decimal net value. An entry gets the value as text, formatted by
    /// decimal.ToString() in the current culture.
    /// </summary>
    private void NetAction()
    {
        if (GlobalTaskLock.TaskInRun)
            return;

        var actControl = GetActiveControl();
        if (actControl == null)
            return;
       
        // The two type checks are independent, so a control of both kinds would receive both
        // assignments.
        if(actControl is ICT_NumericUpDown)
        {
            (actControl as ICT_NumericUpDown).ViewModel.Value = this.NetValue;
        }

        if(actControl is CT_Entry)
        {
            (actControl as CT_Entry).Text = this.NetValue.ToString();
        }

    }

    /// <summary>
    /// For a numeric up-down the net reading is added to the current value, for example 2.5 plus a
    /// net reading of 1.2 gives 3.7. For an entry, the text is set to the net reading.
    /// </summary>
    private void NetAddAction()
    {
        if (GlobalTaskLock.TaskInRun)
            return;
        var actControl = GetActiveControl();
        if (actControl == null)
            return;

        if (actControl is ICT_NumericUpDown)
        {
            (actControl as ICT_NumericUpDown).ViewModel.Value = (actControl as ICT_NumericUpDown).ViewModel.Value + this.NetValue;
        }

        if (actControl is CT_Entry)
        {
            (actControl as CT_Entry).Text = this.NetValue.ToString();
        }
       
    }

    /// <summary>
    /// Same as NetAction, but the gross reading is written instead of the net one.
    /// </summary>
    private void GrossAction()
    {
        if (GlobalTaskLock.TaskInRun)
            return;
        var actControl = GetActiveControl();
        if (actControl == null)
            return;

        if (actControl is ICT_NumericUpDown)
        {
            (actControl as ICT_NumericUpDown).ViewModel.Value = this.GrossValue;
        }

        if (actControl is CT_Entry)
        {
            (actControl as CT_Entry).Text = this.GrossValue.ToString();
        }
    }

    /// <summary>
    /// For a numeric up-down the gross reading is added to the current value, for example 10 plus
    /// 0.75 gives 10.75. For an entry, the text is set to the gross reading.
    /// </summary>
    private void GrossAddAction()
    {
        if (GlobalTaskLock.TaskInRun)
            return;
        var actControl = GetActiveControl();
        if (actControl == null)
            return;

        if (actControl is ICT_NumericUpDown)
        {
            (actControl as ICT_NumericUpDown).ViewModel.Value = (actControl as ICT_NumericUpDown).ViewModel.Value + this.GrossValue;
        }

        if (actControl is CT_Entry)
        {
            (actControl as CT_Entry).Text = this.GrossValue.ToString();
        }
    }

    /// <summary>
    /// Every property setter in this class raises this event, even when the value is unchanged.
    /// </summary>
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
}
