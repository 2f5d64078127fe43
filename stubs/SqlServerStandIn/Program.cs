/*
 * Runs a TdsServer from four arguments (else exits 2) and sleeps forever.
 */
using System;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        /// <summary>
        /// SqlServerStandIn.exe PORT DATA_FOLDER USER PASSWORD
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn.exe PORT DATA_FOLDER USER PASSWORD");
                return 2;
            }
            TdsServer server = new TdsServer(int.Parse(args[0]), args[1], args[2], args[3]);
            server.Start();
            Console.WriteLine("SQL Server stand-in on 127.0.0.1,{0}, databases in {1}", server.Port, args[1]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
