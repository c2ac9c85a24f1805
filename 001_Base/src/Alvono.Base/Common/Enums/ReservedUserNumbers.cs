/*
 * Reserved user numbers: 1 for users and 1000 for imported users.
 */
namespace Alvono.Base.Common.Enums
{
    public static class ReservedUserNumbers
    {
        public const long USERS = 1;
        public const long IMPORTEDUSERS = 1000;
    }
}
