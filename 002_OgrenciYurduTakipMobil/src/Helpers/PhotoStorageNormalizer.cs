using Microsoft.Maui.Storage;

namespace OgrenciYurduTakipMobil.Helpers;

public static class PhotoStorageNormalizer
{
    /// <summary>
    /// Reads the picked photo into memory, with its file name and the image type its extension names
    /// (JPEG unless it is a PNG).
    /// </summary>
    public static async Task<(byte[] bytes, string name, string type)> NormalizeAsync(FileResult file)
    {
        var bytes = await File.ReadAllBytesAsync(file.FullPath);
        var type = Path.GetExtension(file.FileName).Equals(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "image/jpeg";
        return (bytes, file.FileName, type);
    }
}
