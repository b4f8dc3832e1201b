/*
 * Declares a logger, an attached flag and a static int shared across all instances.
 */
using System.Net.Http.Json;
using Microsoft.Extensions.Logging;

namespace OgrenciYurduTakipMobil.Services;

public class ForegroundNotificationService
{
    private readonly ILogger<ForegroundNotificationService> _logger;
    private bool _attached;

    private static int _nextId;
}
