/*
 * Turns stored DeviceMenuConfiguration rows into NavigationMenu objects by copying the name and
 * the JSON across. A request with a null name falls back to the first configuration. An unknown
 * name or an empty table yields null.
 */
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.NavigationMenu;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class MenuConfigurationRepository : CachedSqliteRepository<DeviceMenuConfiguration>, IMenuConfigurationRepository
    {
        public MenuConfigurationRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }

        public NavigationMenu GetFirst()
        {
            return GetMenu(GetAll().FirstOrDefault());
        }

        public NavigationMenu GetMenu(string name)
        {
            if (name == null)
                return GetFirst();

            // string.Equals is an ordinal, case-sensitive comparison, so a name that differs only
            // in letter case finds no menu and the method returns null.
            return GetMenu(GetAll(x => x.Name.Equals(name))?.FirstOrDefault());
        }

        private static NavigationMenu GetMenu(DeviceMenuConfiguration config)
        {
            NavigationMenu menu = null;
            if (config != null)
            {
                menu = new NavigationMenu { MenuName = config.Name, MenuData = config.Json };
            }

            return menu;
        }
    }
}
