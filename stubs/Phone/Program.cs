// The phone as a console program: shows each screen as text and takes commands from standard input
// (tap TEXT, type NAME TEXT, back, screen, wait SECONDS, quit); a dialog's answer is the next input line.
using RENNEREL.Phone;

Console.OutputEncoding = System.Text.Encoding.UTF8;
var host = Host.Start();
host.Interactive = true;
Console.WriteLine(host.Screen());
while (true)
{
    var line = Console.ReadLine();
    if (host.Pending != null)
    {
        host.Answer(line);
        await host.Settle();
    }
    else
    {
        var cmd = (line ?? "quit").Trim();
        var (verb, arg) = cmd.IndexOf(' ') is var i and > 0 ? (cmd[..i], cmd[(i + 1)..].Trim()) : (cmd, "");
        if (verb == "quit") break;
        try
        {
            switch (verb)
            {
                case "tap": await host.Tap(arg); break;
                case "type":
                    var j = arg.IndexOf(' ');
                    host.Type(j < 0 ? arg : arg[..j], j < 0 ? "" : arg[(j + 1)..]);
                    break;
                case "back": await host.Back(); break;
                case "wait": await Task.Delay(TimeSpan.FromSeconds(double.Parse(arg))); break;
                case "screen": case "": break;
                default: Console.WriteLine("commands: tap TEXT, type NAME TEXT, back, screen, wait SECONDS, quit"); break;
            }
        }
        catch (Exception ex) { Console.WriteLine("! " + ex.Message); }
    }
    Console.WriteLine(host.Screen());
    if (line == null) break;
}
