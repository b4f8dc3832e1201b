/*
 * The three steps of an account-deletion flow, declared in the order Reason, Email, Code.
 */
using OgrenciYurduTakipMobil.Services;

namespace OgrenciYurduTakipMobil.ViewModels;

public enum DeleteAccountStep
{
    Reason,
    Email,
    Code
}
