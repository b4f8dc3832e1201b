// Stand-in for the device and screen of a MAUI platform (see README): the console program.
// `dotnet run --project stubs/MauiHost -- 001` (or 002) starts the part, prints its screen, then reads
// one command a line from standard input and prints the screen again after each.
using MauiHost;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: MauiHost 001|002   (data folder: MAUIHOST_DATA, default ./.mauihost)");
    return 2;
}
Host.Echo = true;
using var host = Host.Start(args[0]);
Console.Write(host.Run("screen"));
while (true)
{
    if (!Console.IsInputRedirected)
        Console.Write("> ");
    var line = Console.ReadLine();
    if (line == null || line.Trim() == "quit")
        return 0;
    Console.Write(host.Run(line));
    if (host.HasQuit)
        return 0;
}
