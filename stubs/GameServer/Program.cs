// Stand-in for the game's server (console program): dotnet run --project stubs/GameServer -- [PORT]
using System;
using System.Text;

public static class Program
{
    public static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        Console.InputEncoding = Encoding.UTF8;
        ResourceMgr.Instance.InitApk();
        GlobalConst.Load();
        GameServer server = new GameServer(Console.Out);
        server.Start(args.Length > 0 ? int.Parse(args[0]) : GlobalConst.Port);
        Console.WriteLine("game server stand-in listening on 127.0.0.1:" + server.Port);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.Write(server.Command(line));
        }
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
    }
}
