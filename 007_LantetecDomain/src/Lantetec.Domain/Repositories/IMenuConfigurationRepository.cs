/*
 * Generic DeviceMenuConfiguration repository that also hands out NavigationMenu objects, either
 * the first one or one by name.
 */
using Lantetec.Domain.Data;
using Lantetec.Domain.NavigationMenu;

namespace Lantetec.Domain.Repositories;

using Alvono.Forms.Interfaces;

public interface IMenuConfigurationRepository : IRepository<DeviceMenuConfiguration>
{
    /// <summary>
    /// Fully qualified because the namespace Lantetec.Domain.NavigationMenu has the same name as
    /// the type.
    /// </summary>
    Lantetec.Domain.NavigationMenu.NavigationMenu GetFirst();

    Lantetec.Domain.NavigationMenu.NavigationMenu GetMenu(string name);
}
