// The start: runs the game on the Unity stand-in, reading player commands from standard input.
using System;

public static class Program {
    public static int Main() {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        var host = new GameHost(Console.Out);
        host.Start();
        host.RunScript(Console.In);
        return 0;
    }
}
