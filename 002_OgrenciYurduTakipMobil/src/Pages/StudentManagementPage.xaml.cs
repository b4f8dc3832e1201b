/*
 * Code-behind for the admin student detail page. It binds the view model, runs TabSelectedCommand
 * again each time the page appears, and turns the chosen action-sheet text into one of the view
 * model's commands.
 */
using CommunityToolkit.Maui.Alerts;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Pages;

public enum StudentSheetAction { Cancel, Edit, ResetPassword, Delete }

public enum ConfirmKind { Primary, Destructive }

/// <summary>
/// The admin's page of one student: hero, debts, password reset, and the action sheet for edit,
/// password reset and delete.
/// </summary>
public partial class StudentManagementPage : ContentPage
{
    public StudentManagementPage(ViewModels.AdminStudentDetailPageViewModel viewModel)
    {
        InitializeComponent();
        // BindingContext must stay this view model type, because the handlers cast to it.
        BindingContext = viewModel;
    }

    /// <summary>The student is read again each time the page shows, e.g. back from the editor.</summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((ViewModels.AdminStudentDetailPageViewModel)BindingContext).TabSelectedCommand.Execute(null);
    }

    private async void OnActionsClicked(object? sender, EventArgs e)
    {
        var viewModel = (ViewModels.AdminStudentDetailPageViewModel)BindingContext;
        // Arguments run: title, cancel, the destructive "Profili sil", then the rest. The returned
        // text is matched exactly, and a dismiss or "Vazgeç" becomes Cancel.
        var action = await DisplayActionSheetAsync("İşlemler", "Vazgeç", "Profili sil", "Düzenle", "Şifre sıfırla") switch
        {
            "Düzenle" => StudentSheetAction.Edit,
            "Şifre sıfırla" => StudentSheetAction.ResetPassword,
            "Profili sil" => StudentSheetAction.Delete,
            _ => StudentSheetAction.Cancel,
        };
        // Cancel maps to no command.
        var command = action switch
        {
            StudentSheetAction.Edit => viewModel.EditStudentCommand,
            StudentSheetAction.ResetPassword => viewModel.OpenPasswordResetCommand,
            StudentSheetAction.Delete => viewModel.DeleteProfileCommand,
            _ => null,
        };
        // Runs with a null parameter, without checking CanExecute.
        command?.Execute(null);
    }
}
