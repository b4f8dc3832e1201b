/*
 * Holds the display state for the start menu, which can be the top-level menu or a submenu. The
 * constructor restores the grid or list layout saved in app settings, sets the icons and the back
 * button text, and stores the actions of the menu's back button. On the top-level menu it also
 * appends a barcoder setup button to the items. Sections stay null until the caller runs
 * BuildSections, which passes the items, the layout, the submenu flag and a group limit to
 * StartGridMenuBuilder. The layout buttons save the new choice, refresh the icons and rebuild the
 * sections. The back button quits the app on the top-level menu and runs the stored back actions
 * in a submenu.
 */
using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.Exceptions;
using CylaLia.Client.Net.Models.Enums;
using CylaLia.Client.Net.Presenters;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.Translations;
using CylaLia.Client.Net.UI.AppDescription;
using NLog;
using Splat;
using System;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MauiApplication = Microsoft.Maui.Controls.Application;
using MainThread = Microsoft.Maui.ApplicationModel.MainThread;
using CylaLia.Client.Net.ViewModels.Details;
using System.Collections.ObjectModel;
using CylaLia.Client.Net.Views.Controls;
namespace CylaLia.Client.Net.ViewModels
{
    public class CT_StartGridViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private static Logger log = LogManager.GetLogger(nameof(CT_StartGridViewModel));
        /// <summary>
        /// Active and inactive icon file names come in pairs. SetIcons gives each button one of its
        /// two names, so exactly one of grid or list shows as active.
        /// </summary>
        private const string GridIconActive = "blue_layout_grid_active.png";
        private const string GridIconInActive = "new_layout_grid_default.png";
        private const string ListIconActive = "blue_layout_list_active.png";
        private const string ListIconInActive = "new_layout_list_default.png";
        /// <summary>
        /// Starts as the array passed to the constructor. AddBarcoderConfigButton may replace it
        /// with a copy that is one item longer. It feeds both FindBackButton and the menu builder.
        /// </summary>
        private Item[] _menuItems;
        /// <summary>
        /// Stays null when the items contain no back button. BackClicked then does nothing.
        /// </summary>
        private ActionDescription[] _backButtonActions;
        private BusinessItem _bi;
        private StartGridLayout ActiveLayout { get; set; }
        private ObservableCollection<StartGridSection> _sections;
        private string gridIcon;
        private string listIcon;
        /// <summary>
        /// Chooses "Back" or "Exit" as the button text, chooses what the button does, and decides
        /// whether the barcoder button is added. It is also passed to the menu builder.
        /// </summary>
        private bool _isSubmenu { get; set; }
        public bool IsSubmenu
        {
            get => _isSubmenu;
            set
            {
                _isSubmenu = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(IsSubmenu)));
            }
        }
        public CT_StartGridViewModel(Item[] items, bool isSubmenu, BusinessItem bi)
        {
            _menuItems = items;
            IsSubmenu = isSubmenu;
            _bi = bi;
            // ActiveLayout must be read before SetIcons, which depends on it. SetBackButtonActions
            // runs before the barcoder item is appended, so the back button search only sees the
            // items that were passed in.
            ActiveLayout = ReadLastSelectedLayout();
            Terminal = HardwareKey.GetTerminalName();
            SetIcons();
            SetButtonText();
            SetBackButtonActions();
            if(!isSubmenu)
            {
                AddBarcoderConfigButton();
            }
        }
        public ObservableCollection<StartGridSection> Sections
        {
            get => _sections;
            set
            {
                _sections = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Sections)));
            }
        }
        public string GridIcon
        {
            get => gridIcon;
            set
            {
                gridIcon = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(GridIcon)));
            }
        }
        public string ListIcon
        {
            get => listIcon;
            set
            {
                listIcon = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(ListIcon)));
            }
        }

        private string _backButtonText;
        public string BackButtonText
        {
            get => _backButtonText;
            set
            {
                _backButtonText = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(BackButtonText)));
            }
        }

        private string _terminal;
        public string Terminal
        {
            get => _terminal;
            set
            {
                _terminal = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Terminal)));
            }
        }


        /// <summary>
        /// Each read of these properties creates a new Command that wraps the matching handler.
        /// </summary>
        public System.Windows.Input.ICommand GridIconCommand => new Microsoft.Maui.Controls.Command(GridIconClicked);
        public System.Windows.Input.ICommand ListIconCommand => new Microsoft.Maui.Controls.Command(ListIconClicked);
        public System.Windows.Input.ICommand ExitCommand => new Microsoft.Maui.Controls.Command(BackButtonClicked);
        private void GridIconClicked()
        {
            // The layout is set first because SaveSelectedLayout and SetIcons both read it. The
            // sections are then rebuilt with the new layout.
            ActiveLayout = StartGridLayout.Grid;
            SaveSelectedLayout();
            SetIcons();
            BuildSections();
        }
        private void ListIconClicked()
        {
            ActiveLayout = StartGridLayout.List;
            SaveSelectedLayout();
            SetIcons();
            BuildSections();
        }

        /// <summary>
        /// This is async void because it is a command handler. The top-level menu quits, and a
        /// submenu runs its back actions.
        /// </summary>
        private async void BackButtonClicked()
        {
            if (!IsSubmenu)
            {
                ExitClicked();
            }
            else
            {
                await BackClicked();
            }
        }

        private void ExitClicked()
        {
            IApplicationExit applicationExit = Locator.Current.GetService<IApplicationExit>();
            applicationExit.QuitApplication();
        }
        private async Task BackClicked()
        {
            // A press is ignored while any other task holds the global lock. It is also ignored
            // when the submenu has no back actions.
            if (GlobalTaskLock.TaskInRun)
                return;

            if (_backButtonActions == null || _backButtonActions.Length == 0)
                return;

            ActionsService service = Locator.Current.GetService<ActionsService>();
            // The progress bar starts on the main thread before the lock flag is set. The finally
            // block clears the flag and stops the bar even when an action throws.
            await MainThread.InvokeOnMainThreadAsync(() => ProgressBarController.StartProgressBar());
            GlobalTaskLock.TaskInRun = true;

            try
            {
                await Task.Run(async () =>
                    {
                        // Every action gets the full action list as context. Actions run one after
                        // another on a worker thread, and each one is awaited before the next
                        // starts.
                        List<ActionDescription> allActions = _backButtonActions.ToList();
                        foreach (var action in _backButtonActions)
                        {
                            // Parameters are processed on the Clone() result rather than on the
                            // stored description, which is reused on every press.
                            var actionDescription = action.Clone() as ActionDescription;
                            PresenterTools.ProcessActionParameters(this, actionDescription);
                            await service.HandleAction(actionDescription, allActions);
                        }
                    });

            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown. Since the loop is inside the try, the
                // actions after the failing one do not run.
                log.Error(e, e.Message);
            }
            finally
            {
                GlobalTaskLock.TaskInRun = false;
                await MainThread.InvokeOnMainThreadAsync(() => ProgressBarController.StopProgressBar());
            }

        }
      
        private void SetIcons()
        {
            if (ActiveLayout == StartGridLayout.Grid)
            {
                GridIcon = GridIconActive;
                ListIcon = ListIconInActive;
            }
            else
            {
                GridIcon = GridIconInActive;
                ListIcon = ListIconActive;
            }
        }
        public void BuildSections()
        {
            // The group limit is 2 when EnableLargeMenuIcons is true and 3 otherwise. It goes
            // straight to the menu builder.
            bool isLargeLayout = SettingsManager.GetConfigAppSettingsBoolValue("EnableLargeMenuIcons");
            var groupsLimit = isLargeLayout ? 2 : 3;
            Sections = StartGridMenuBuilder.Build(_menuItems, ActiveLayout, IsSubmenu, _bi, groupsLimit);

        }

        public void AddBarcoder()
        {
        }
        private void SetBackButtonActions()
        {
            // If the builder finds a back button item, its Specyfic.Actions become the back
            // actions. Otherwise the field stays null.
            var item = StartGridMenuBuilder.FindBackButton(_menuItems.ToList());
            if(item != null)
            {
                _backButtonActions = item.Specyfic.Actions;
            }
        }
        /// <summary>
        /// A missing or empty setting gives Grid and writes "GRID" back to settings. "list" in any
        /// letter case gives List. Any other value, for example "TILES", falls back to Grid and
        /// leaves the setting unchanged.
        /// </summary>
        private StartGridLayout ReadLastSelectedLayout()
        {
            StartGridLayout result = StartGridLayout.Grid;
            string lastLayout = SettingsManager.GetConfigAppSettingsValue("MainMenuLastLayout");
            if (string.IsNullOrEmpty(lastLayout))
            {
                result = StartGridLayout.Grid;
                SettingsManager.SetConfigAppSettingsValue("MainMenuLastLayout", "GRID");
            }
            else
            {
                if (lastLayout.Equals("GRID", StringComparison.InvariantCultureIgnoreCase))
                    result = StartGridLayout.Grid;
                else if (lastLayout.Equals("LIST", StringComparison.InvariantCultureIgnoreCase))
                    result = StartGridLayout.List;
            }
            return result;
        }
        /// <summary>
        /// Writes upper-case tokens, which ReadLastSelectedLayout matches without regard to letter
        /// case.
        /// </summary>
        private void SaveSelectedLayout()
        {
            if (ActiveLayout == StartGridLayout.Grid)
            {
                SettingsManager.SetConfigAppSettingsValue("MainMenuLastLayout", "GRID");
            }
            else
            {
                SettingsManager.SetConfigAppSettingsValue("MainMenuLastLayout", "LIST");
            }
        }
        /// <summary>
        /// The button text is translated from "Back" in a submenu and from "Exit" on the top-level
        /// menu.
        /// </summary>
        private void SetButtonText()
        {
            if (IsSubmenu)
            {
                BackButtonText = Translator.CurrentTranslator.Translate("Back");
            }
            else
            {
                BackButtonText = Translator.CurrentTranslator.Translate("Exit");
            }
        }
        /// <summary>
        /// Builds an enabled button item with Uid "btnBarcoder" at Top 280 and Left 12. It carries
        /// one local action whose Url is Application.Barcoder.
        /// </summary>
        private void AddBarcoderConfigButton()
        {
            var btnBarcoderItem = new Item();
            btnBarcoderItem.Uid = "btnBarcoder";
            btnBarcoderItem.Top = 280;
            btnBarcoderItem.Left = 12;
            btnBarcoderItem.Enabled = 1;
            btnBarcoderItem.Type = (int)FormItemTypes.kButton;

            var btnLocalAction = new ActionDescription();
            btnLocalAction.Name = "a1";
            btnLocalAction.OnEvent = "3";
            btnLocalAction.Type = "local";
            btnLocalAction.Url = @"Application.Barcoder";

            var barcoderSpecific = new Specific();
            barcoderSpecific.Title = "Barcoder Setup";

            barcoderSpecific.Actions = new[] { btnLocalAction };
            btnBarcoderItem.Specyfic = barcoderSpecific;
            // Arrays have a fixed size, so the items are copied to a list, the new item is
            // appended at the end, and the list is turned back into an array.
            var itemList = _menuItems.ToList();
            itemList.Add(btnBarcoderItem);
            _menuItems = itemList.ToArray();
        }
        /// <summary>
        /// Every setter in this class raises this event, even when the new value equals the old
        /// one.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
