// Stand-in for the shop's web services: `dotnet run --project stubs/ShopServices [PORT]` serves on 127.0.0.1
// (5080 by default); its console takes `join NAME PHONE [MINUTES] [TYPE]`.
using System;
using System.IO;
using System.Threading;
using ShopServices;

var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
using var server = new ShopServer(Path.Combine(AppContext.BaseDirectory, "shopdata.json"), port, Console.Out);
server.Start();
Console.WriteLine($"Shop services on {server.Address}; type: join NAME PHONE [MINUTES] [TYPE]");
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length >= 3 && words[0] == "join")
    {
        var entry = server.Join(words[1].Replace('_', ' '), words[2],
            words.Length > 3 ? int.Parse(words[3]) : (int?)null, words.Length > 4 ? int.Parse(words[4]) : 0);
        Console.WriteLine($"entry {entry["ID"]} qr {entry["qr"]}");
    }
    else if (words.Length > 0)
        Console.WriteLine("join NAME PHONE [MINUTES] [TYPE]   (an underscore in NAME is a space)");
}
// With no console left (started in the background), it serves until it is stopped.
Thread.Sleep(Timeout.Infinite);
