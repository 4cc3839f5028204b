using System;
using System.IO;
using SqlServerStandIn;
using Xunit;

namespace Repository.Tests
{
    // Starts the SQL Server stand-in on a free loopback port with a fresh database, and points
    // the library at it through CLINIC_DB before any factory is made.
    public class StandIn
    {
        public StandIn()
        {
            string dir = AppContext.BaseDirectory;
            // Walks up from the test output folder until it reaches the folder holding the schema
            // file.
            while (!File.Exists(Path.Combine(dir, "src", "BLL", "database_schema.sql")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            // Port 0 lets the server choose a free port, and Start returns it.
            int port = new TdsServer(Path.Combine(dir, "src", "BLL", "database_schema.sql")).Start(0);
            Environment.SetEnvironmentVariable("CLINIC_DB", "Data Source=127.0.0.1," + port + ";Initial Catalog=clinic_db;User ID=clinic;Password=clinic");
        }
    }

    /// <summary>
    /// xUnit creates one StandIn for all classes in this collection and runs them one at a time.
    /// </summary>
    [CollectionDefinition("db")]
    public class Db : ICollectionFixture<StandIn>
    {
    }
}
