/*
 * Immutable outcome of a profile photo upload: a success flag, an image path and a failure
 * message.
 */
using OgrenciYurduTakipMobil.Models;
using System.Net.Http.Json;

namespace OgrenciYurduTakipMobil.Services;

public record UploadProfilePhotoResult
{
    public bool Success { get; init; }
    public string? ImagePath { get; init; }
    public string? Message { get; init; }
}
