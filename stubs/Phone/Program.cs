// The phone stand-in's console: `dotnet run --project stubs/Phone -- http://127.0.0.1:5080` starts the app
// against that services address, prints the screen, and takes one command a line; end of input quits.
using System;

var phone = new Phone.Phone();
Console.Write(phone.Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080"));
string line;
while (!phone.IsClosed && (line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    Console.WriteLine("> " + line);
    Console.Write(phone.Do(line));
}
phone.Dispose();
