// Stand-in for Microsoft SQL Server, which can't be had on these machines: a small server that
// speaks SQL Server's wire protocol (TDS 7.4) on 127.0.0.1 to System.Data.SqlClient and hands
// every statement to SQLite (Microsoft.Data.Sqlite), which does the real work. It understands
// only what the library sends. Arguments: the schema file and the port.
using System;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            TdsServer server = new TdsServer(args[0]);
            int port = server.Start(int.Parse(args[1]));
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
