// Stand-in for the phone platform: it starts the app as a phone would, then reads commands from
// the terminal and prints what the current page shows after each one.
// Start: dotnet run --project stubs/Host (SPEEDY_API_URL pointing at the API stand-in)
using System;
using EvvaZo.Speedy.Host;

Console.OutputEncoding = System.Text.Encoding.UTF8;
var session = new Session(Console.In, Console.Out);
session.Start();
while (true)
{
    Console.Write(session.Render() + "> ");
    var line = Console.ReadLine();
    if (line == null || line.Trim() == "quit")
    {
        break;
    }

    session.Execute(line);
}
