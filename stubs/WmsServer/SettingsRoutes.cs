// Routes of part 001's settings pages, in the WmsServer stand-in: the printer list (data/printers.json),
// the connection test (reachability, download of the newest file in data/download) and log upload
// (kept under data/logs/<hardwareKey>/).
public static class SettingsRoutes
{
    public static void MapSettings(this WebApplication app)
    {
        app.MapGet("api/Printer/getallprintername", () => Results.File(Path.Combine(WmsServer.Data, "printers.json"), "application/json"));
        app.MapGet("api/Test/Get", () => "OK");
        // Results.File sends the length, which the client's progress bar needs.
        app.MapGet("download/getlatestandroidapp", () =>
        {
            var file = new DirectoryInfo(Path.Combine(WmsServer.Data, "download")).GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).First();
            return Results.File(file.FullName, "application/vnd.android.package-archive", file.Name);
        });
        app.MapPost("api/log/savelog", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var file = form.Files["logfile"];
            if (file == null)
                return Results.BadRequest("No log file");
            var folder = Directory.CreateDirectory(Path.Combine(WmsServer.Data, "logs", Path.GetFileName(form["hardwareKey"].ToString()))).FullName;
            var name = Path.GetFileName(file.FileName);
            await using (var stream = File.Create(Path.Combine(folder, name)))
                await file.CopyToAsync(stream);
            return Results.Text("Log file " + name + " saved");
        });
    }
}
