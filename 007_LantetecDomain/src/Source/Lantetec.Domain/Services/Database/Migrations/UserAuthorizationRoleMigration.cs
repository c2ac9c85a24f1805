/*
 * Migration 1.0.7 runs the base Run step, then adds a nullable VARCHAR RoleAuthorizations column
 * to the User table through AlterIfNotExist.
 */
using SQLite;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Services.Database.Migrations
{
    public class UserAuthorizationRoleMigration : Migration, IMainDatabaseMigration
    {
        public override string Name => "UserAuthorizationRoleMigration";

        public override string Version => "1.0.7";

        public override void Run(SQLiteConnection connection)
        {
            base.Run(connection);
            // No default is given, so users already stored read NULL here.
            AlterIfNotExist<User>(connection, "RoleAuthorizations", "VARCHAR NULL");
        }
    }
}
