// Stand-in for SQL Server, which can't be had here: an Entity Framework provider that takes the
// manifest and the SQL text from Entity Framework's own SQL Server provider and runs that SQL on
// SQLite (Mono.Data.Sqlite), with the same parameters. SQLite calls its own schema main.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.SqlServer;
using Mono.Data.Sqlite;

namespace SqlServerOnSqlite
{
    public sealed class SqliteProviderServices : DbProviderServices
    {
        private static readonly DbProviderServices sqlServer = SqlProviderServices.Instance;

        public static SqliteProviderServices Instance { get; } = new SqliteProviderServices();

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return sqlServer.GetProviderManifest(manifestToken);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "2008";
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            DbCommand sqlServerCommand = sqlServer.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
            var command = new SqliteCommand(sqlServerCommand.CommandText.Replace("[dbo].", "[main]."));
            foreach (DbParameter parameter in sqlServerCommand.Parameters)
                command.Parameters.Add(new SqliteParameter(parameter.ParameterName, parameter.DbType) { Value = parameter.Value });
            return CreateCommandDefinition(command);
        }
    }
}
