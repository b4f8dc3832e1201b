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

/// <summary>
/// Cancel is first, so this enum's default value means no action.
/// </summary>
public enum StudentSheetAction { Cancel, Edit, ResetPassword, Delete }

public enum ConfirmKind { Primary, Destructive }
