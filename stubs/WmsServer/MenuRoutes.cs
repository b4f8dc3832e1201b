// Part of the WmsServer stand-in: the application description (the client's main menu, an
// Application XML) and the workflows its tiles open, read from data/ on each request. A file the
// server does not hold is answered with an error text, which the client shows.
public static class MenuRoutes
{
    public static void MapMenu(this WebApplication app, Func<HttpRequest, User> session)
    {
        IResult Serve(HttpRequest request, string file, string contentType, string missing, int status) => session(request) == null ? Results.StatusCode(403)
            : File.Exists(file = Path.Combine(AppContext.BaseDirectory, "data", file)) ? Results.Text(File.ReadAllText(file), contentType) : Results.Text(missing, statusCode: status);

        app.MapGet("api/Application/GetApplicationDescription", (HttpRequest request) =>
            Serve(request, "application.xml", "application/xml", "No application description", 500));
        // A workflow without its "Server" rules, which only the server applies (WorkflowRoutes).
        app.MapGet("api/Workflow/{id}", (string id, HttpRequest request) => session(request) == null ? Results.StatusCode(403)
            : File.Exists(Path.Combine(WmsServer.Data, "workflows", Path.GetFileName(id) + ".json")) ? Results.Ok(WorkflowRoutes.Workflow(id, out _)) : Results.Text("No workflow " + id, statusCode: 404));
    }
}
