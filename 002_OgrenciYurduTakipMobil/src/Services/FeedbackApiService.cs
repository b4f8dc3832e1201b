/*
 * Declares an immutable send result with a success flag and an optional message, and an attachment
 * that exposes its file name and content type read-only.
 */
using OgrenciYurduTakipMobil.Models;
using System.Net.Http.Json;
using System.Text.Json;

namespace OgrenciYurduTakipMobil.Services;

public record FeedbackSendResult
{
    public bool Success { get; init; }
    public string? Message { get; init; }
}

public class FeedbackAttachment
{
    private readonly string _fileName;
    private readonly string _contentType;
    private readonly Func<Task<Stream>> _openStream;

    public string FileName => _fileName;
    public string ContentType => _contentType;
}
