/*
 * Lists the company databases available to a WMS user and applies the one picked. LoadData builds
 * a CompanyDbInfoManager from the credentials given to the constructor and binds its list.
 * Choosing an item sets that company on CompanyManager, logs the server connection out when
 * CompanyManager reports it should, and then closes the page. Selection is allowed only while
 * DataLoaded is true, and this class never sets that flag itself.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Tools;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Splat;

namespace CylaLia.Client.Net.ViewModels;

class SelectCompanyPageViewModel : INotifyPropertyChanged
{
    private INavigation Navigation { get; set; }

    private string _userNameWMS;

    private string _passwordWMS;

    private ObservableCollection<CompanyDbInfo> _companyDbInfos;

    public ObservableCollection<CompanyDbInfo> CompanyDbInfos
    {
        get => _companyDbInfos;
        set
        {
            _companyDbInfos = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CompanyDbInfos)));
        }
    }

    private CompanyDbInfo _selectedCompanyDbInfo;

    public CompanyDbInfo SelectedCompanyDbInfo
    {
        get => _selectedCompanyDbInfo;
        set
        {
            _selectedCompanyDbInfo = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedCompanyDbInfo)));
        }
    }

    /// <summary>
    /// Read by CanSelectItem; whoever loads the list must set it, or the select command stays
    /// disabled.
    /// </summary>
    public bool DataLoaded = false;

    public event PropertyChangedEventHandler PropertyChanged;

    public SelectCompanyPageViewModel(string userNameWMS, string passwordWMS)
    {
        this.Navigation = Locator.Current.GetService<INavigation>();

        this._userNameWMS = userNameWMS;
        this._passwordWMS = passwordWMS;
    }

    /// <summary>
    /// Runs synchronously on the calling thread and replaces the whole collection, raising
    /// PropertyChanged for it.
    /// </summary>
    public void LoadData()
    {
        CompanyDbInfoManager companyDbInfoManager = new CompanyDbInfoManager(_userNameWMS, _passwordWMS);
        ObservableCollection<CompanyDbInfo> collection = companyDbInfoManager.GetCompanyDbInfoList();
        CompanyDbInfos = collection;
    }

    public ICommand CancelCommand => new Command(Cancel);

    private async void Cancel()
    {
        await MainThread.InvokeOnMainThreadAsync(() => Navigation.PopAsync());
    }

    /// <summary>
    /// Each read builds a new Command whose can-execute check is CanSelectItem.
    /// </summary>
    public ICommand SelectedItemCommand => new Command(SelectedItem, CanSelectItem);

    public int EventFiredCount
    {
        get => _eventFiredCount;
        set
        {
            _eventFiredCount = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EventFiredCount)));
        }
    }

    private int _eventFiredCount;

    private bool CanSelectItem()
    {
        return this.DataLoaded;
    }

    /// <summary>
    /// With no selection it only pops the page; otherwise the company is changed before the page
    /// closes.
    /// </summary>
    private async void SelectedItem()
    {
        if (SelectedCompanyDbInfo != null)
        {
            bool fetchSAPInfo = false;
            CompanyManager.Manager.SetCompany(SelectedCompanyDbInfo.CompanyName, SelectedCompanyDbInfo.DatabaseName,
                SelectedCompanyDbInfo.ServerName, out fetchSAPInfo);

            // SetCompany reports through its out flag whether the server connection should be
            // logged out after the switch.
            if (fetchSAPInfo)
            {
                ServerConnection serverConnection = Locator.Current.GetService<ServerConnection>();
                serverConnection.LogOut();
            }
        }

        await MainThread.InvokeOnMainThreadAsync(() => Navigation.PopAsync());
    }
}
