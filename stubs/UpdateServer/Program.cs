// Stand-in for the vendor's update and bug-report server: UpdateServer.exe PORT DATA-FOLDER
using System;
using System.Threading;

namespace UpdateServer
{
    static class Program
    {
        static int Main(string[] Args)
        {
            if (Args.Length != 2 || !int.TryParse(Args[0], out int nPort))
            {
                Console.Error.WriteLine("Usage: UpdateServer.exe PORT DATA-FOLDER");
                return 2;
            }

            using (var Instance = new Server(nPort, Args[1]))
            {
                Instance.Start();
                Console.WriteLine("Serving " + Args[1] + " on http://127.0.0.1:" + nPort + "/");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
