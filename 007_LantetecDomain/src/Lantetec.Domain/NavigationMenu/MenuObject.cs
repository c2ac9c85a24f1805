/*
 * The domain model of a parsed retail menu. Every node derives from MenuObject and carries its own
 * list of Commentary nodes. A Menu holds a nested list of objects, and a MenuButton holds the
 * fields of one button. RetailMenu is the top-level container, with header and footer comments and
 * a flat list of objects. It reads the profile name from a "Profile" attribute and hands out
 * copies of named menus that keep only their buttons. NavigationMenu pairs a menu name with a raw
 * data string.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lantetec.Domain.NavigationMenu
{
    public abstract class MenuObject
    {
        public List<Commentary> Comments { get; private set; } = new List<Commentary>();
    }

    public class Commentary : MenuObject
    {
        public string Text { get; set; }
    }

    public class MenuAttribute : MenuObject
    {
        public string AttributeName { get; set; }
        public string AttributeValue { get; set; }
    }

    public class Menu : MenuObject
    {
        public string Name { get; set; }
        public string Description { get; set; }

        public List<MenuObject> MenuObjects { get; private set; } = new List<MenuObject>();
    }

    public class MenuButton : MenuObject
    {
        public int Number { get; set; }
        public ButtonCommand Function { get; set; }
        public string Definition { get; set; }
        public string Parameter { get; set; }
        public string Text { get; set; }
        public int? IconId { get; set; }
        public string IconName { get; set; }
        public decimal? Price { get; set; }
        public int? MessageId { get; set; }
        public bool? Return { get; set; }
    }

    public class NavigationMenu
    {
        public string MenuName { get; set; }
        public string MenuData { get; set; }
    }


    public class RetailMenu
    {
        public List<Commentary> HeaderComments { get; private set; } = new List<Commentary>();
        public List<Commentary> FooterComments { get; private set; } = new List<Commentary>();
        public List<MenuObject> MenuObjects { get; private set; } = new List<MenuObject>();

        /// <summary>
        /// Falls back to "Default" when there is no Profile attribute or when that attribute's
        /// value is null.
        /// </summary>
        public string ProfileName => GetProfileNameAttribute()?.AttributeValue ?? "Default";

        /// <summary>
        /// The name match is exact and case-sensitive. The first matching attribute in list order
        /// wins, and null is returned when there is none.
        /// </summary>
        public MenuAttribute GetProfileNameAttribute()
        {
            return MenuObjects
                .FirstOrDefault(o => o is MenuAttribute {AttributeName: "Profile"}) as
                MenuAttribute;
        }

        /// <summary>
        /// Returns a new Menu, not the stored one. It carries only Name, Description and the
        /// MenuButton entries; nested menus, attributes, commentaries and the Comments list are
        /// left out. The buttons are the same object references, so changing them changes the
        /// stored menu. With duplicate names the first one wins. A null menuName matches a menu
        /// whose Name is null. Returns null when nothing matches.
        /// </summary>
        public Menu GetMenu(string menuName)
        {
            if (MenuObjects
                .FirstOrDefault(o => o is Menu { Name: var _name } && _name == menuName) is Menu foundMenu)
            {
                var newMenu = new Menu
                {
                    Name = foundMenu.Name,
                    Description = foundMenu.Description
                };

                newMenu.MenuObjects.AddRange(foundMenu.MenuObjects.Where(o => o is MenuButton));

                return newMenu;
            }

            return null;
        }
    }
}
