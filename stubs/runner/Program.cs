// The start program: `dotnet run --project stubs/runner`; commands are read from stdin (see README).
using System;
using Bellavel.Runner;

var host = new Host();
host.Start();
Console.Write(host.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    if (parts.Length == 0) continue;
    string arg = parts.Length > 1 ? parts[1].Trim() : null;
    bool ok = true;
    switch (parts[0])
    {
        case "tap": ok = host.Tap(arg); break;
        case "long": ok = host.LongTap(arg); break;
        case "row":
            var r = (arg ?? "").Split(' ', 2);
            ok = int.TryParse(r[0], out int n) && host.TapRow(n, r.Length > 1 ? r[1] : null);
            break;
        case "type":
            var t = (arg ?? "").Split(' ', 2);
            ok = t.Length == 2 && host.Type(t[0], t[1]);
            break;
        case "refresh": ok = host.Refresh(arg); break;
        case "back": ok = host.Back(); break;
        case "home": ok = host.Home(); break;
        case "return": ok = host.Return(); break;
        case "wait": System.Threading.Thread.Sleep(int.TryParse(arg, out int ms) ? ms : 1000); host.Settle(); break;
        case "screen": break;
        case "quit": Environment.Exit(0); break;
        default: Console.WriteLine("commands: tap, long, row, type, refresh, back, home, return, screen, wait, quit"); continue;
    }
    if (!ok) Console.WriteLine("(nothing to " + parts[0] + (arg != null ? ": " + arg : "") + ")");
    Console.Write(host.Screen());
}
// Like Android ending the app's process: the app's own threads (a connection's reader) end with it.
Environment.Exit(0);
