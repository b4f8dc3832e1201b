/*
 * Three states of notification permission, with Unknown as the default value zero.
 */
namespace OgrenciYurduTakipMobil.Services;

public enum NotificationPermissionStatus { Unknown, Granted, Denied }
