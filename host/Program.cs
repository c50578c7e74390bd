// Starts the game as Unity would and reads the host's commands from standard input or a file.
using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        GameHost host = new GameHost();
        host.Boot();
        string line;
        while ((line = input.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            Console.Write(host.Execute(line));
            Console.Out.Flush();
        }
    }
}
