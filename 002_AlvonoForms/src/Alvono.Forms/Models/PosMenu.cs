/*
 * Bindable models for a point-of-sale menu: a named menu holding a list of items, each item
 * carrying display text, colours, icon, an action code with parameter, and an enabled flag, plus a
 * named category whose items sit in an observable collection. Setters ignore an equal value and
 * otherwise raise PropertyChanged, and setters feeding computed properties such as CustomTitle,
 * TileTitle, HasSubtitle and ForeColor also notify those names so bound views refresh. Cloning a
 * menu clones each item, so the copy's items can be edited without touching the original's.
 */
using System.Collections;
using System.Collections.Generic;
using Alvono.Base;
using Alvono.Base.Base.Enums;
using Alvono.Base.Extensions;
using Xamarin.Forms;

namespace Alvono.Forms.Models
{
    public class PosMenu : BindableBase
    {
        private string name;
        /// <summary>
        /// Starts empty, so a new menu clones to an empty copy.
        /// </summary>
        private IList<PosMenuItem> menuItems = new List<PosMenuItem>();

        public string Name
        {
            get => name;
            set
            {
                if (string.Equals(name, value)) return;
                name = value;
                RaisePropertyChanged();
            }
        }
        
        public IList<PosMenuItem> MenuItems
        {
            get => menuItems;
            set
            {
                // Lists compare by reference here, so assigning a new list with the same items
                // still raises a change.
                if (Equals(MenuItems, value)) return;
                menuItems = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Copies one level deep: the list and each item are new, but values such as CommandParam
        /// still refer to the same objects.
        /// </summary>
        public PosMenu Clone()
        {
            var menuItemsCopy = new List<PosMenuItem>();

            foreach (var menuItem in MenuItems)
            {
                menuItemsCopy.Add(menuItem.Clone());
            }

            return new PosMenu()
            {
                Name = Name,
                MenuItems = menuItemsCopy
            };
        }
    }

    public class PosMenuItem : BindableBase
    {
        private string id;

        private Color iconForeColor = Color.Black;
        private Color backgroundColor = Color.Transparent;
        private string title;
        private string subTitle;
        private string tag;
        private bool autoRouteToMain;
        private string number;
        private ActionHandlerEnum command;
        private object commandParam;
        private FontIconEnum icon;
        private Color backColor;
        /// <summary>
        /// Category starts as an empty string rather than null.
        /// </summary>
        private string category = string.Empty;
        private bool isEnabled = true;

        /// <summary>
        /// The colours are set through their setters, so they replace the field initializers and
        /// can raise change notices during construction.
        /// </summary>
        public PosMenuItem(Color iconForeColor)
        {
            BackColor = Color.WhiteSmoke;
            IconForeColor = iconForeColor;
        }

        public string Id
        {
            get => id;
            set
            {
                if (string.Equals(id, value)) return;
                id = value;
                RaisePropertyChanged();
            }
        }

        public Color IconForeColor
        {
            get => iconForeColor;
            set
            {
                if (iconForeColor == value)
                {
                    return;
                }

                iconForeColor = value;
                RaisePropertyChanged();
            }
        }

        public Color BackgroundColor
        {
            get => backgroundColor;
            set
            {
                if (backgroundColor == value)
                {
                    return;
                }

                backgroundColor = value;
                RaisePropertyChanged();
            }
        }

        public string Title
        {
            get => title;
            set
            {
                if (string.Equals(title, value)) return;
                title = value;
                // CustomTitle and TileTitle are notified here and again by OnTitleChanged, and
                // Title itself last.
                RaisePropertyChanged(nameof(CustomTitle));
                RaisePropertyChanged(nameof(TileTitle));
                OnTitleChanged();
                RaisePropertyChanged();
            }
        }

        public string SubTitle
        {
            get => subTitle;
            set
            {
                if (string.Equals(subTitle, value)) return;
                subTitle = value;
                // HasSubtitle and CustomTitle both read SubTitle, so they are notified along with
                // it.
                RaisePropertyChanged(nameof(HasSubtitle));
                RaisePropertyChanged(nameof(CustomTitle));
                OnSubTitleChanged();
                RaisePropertyChanged();
            }
        }

        public string Tag
        {
            get => tag;
            set
            {
                if (string.Equals(tag, value)) return;
                tag = value;
                RaisePropertyChanged();
            }
        }

        public bool AutoRouteToMain
        {
            get { return autoRouteToMain; }
            set
            {
                if (autoRouteToMain == value)
                {
                    return;
                }

                autoRouteToMain = value;
                RaisePropertyChanged();
            }
        }

        public string Number
        {
            get { return number; }
            set
            {
                if (string.Equals(number, value)) return;
                number = value;
                RaisePropertyChanged();
            }
        }

        public string Category
        {
            get => category;
            set
            {
                if (string.Equals(category, value)) return;
                category = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Notifies the two properties computed from Title; being protected, subclasses can call it
        /// too.
        /// </summary>
        protected void OnTitleChanged()
        {
            RaisePropertyChanged(nameof(CustomTitle));
            RaisePropertyChanged(nameof(TileTitle));
        }

        /// <summary>
        /// Copies every settable property into a new item; computed ones such as CustomTitle need
        /// no copy. Values go through setters, so BackColor overrides the WhiteSmoke the
        /// constructor sets.
        /// </summary>
        public PosMenuItem Clone()
        {
            return new PosMenuItem(IconForeColor)
            {
                Id = Id,
                Category = Category,
                BackgroundColor = BackgroundColor,
                Title = Title,
                SubTitle = SubTitle,
                Tag = Tag,
                Command = Command,
                CommandParam = CommandParam,
                Icon = Icon,
                BackColor = BackColor,
                IsEnabled = IsEnabled,
                AutoRouteToMain = AutoRouteToMain,
                Number = Number
            };
        }

        protected void OnSubTitleChanged()
        {
            RaisePropertyChanged(nameof(CustomTitle));
        }

        public ActionHandlerEnum Command
        {
            get { return command; }
            set
            {
                if (command == value)
                {
                    return;
                }

                command = value;
                RaisePropertyChanged();
            }
        }

        public object CommandParam
        {
            get { return commandParam; }
            set
            {
                // This is object.Equals, so boxed values compare by value: two boxed 1s count as
                // equal and raise nothing.
                if (Equals(commandParam, value))
                {
                    return;
                }

                commandParam = value;
                RaisePropertyChanged();
            }
        }

        public FontIconEnum Icon
        {
            get { return icon; }
            set
            {
                if (icon == value)
                {
                    return;
                }

                icon = value;
                RaisePropertyChanged();
            }
        }

        public Color BackColor
        {
            get { return backColor; }
            set
            {
                if (backColor == value)
                {
                    return;
                }

                backColor = value;
                OnBackColorChanged();
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Lets views bound to ForeColor re-read it after each background change.
        /// </summary>
        protected void OnBackColorChanged()
        {
            RaisePropertyChanged(nameof(ForeColor));
        }

        /// <summary>
        /// Both return WhiteSmoke whatever BackColor is.
        /// </summary>
        public Color ForeIconColor => Color.WhiteSmoke;
        public Color ForeColor => Color.WhiteSmoke;

        /// <summary>
        /// True for any non-empty subtitle, including "0", which CustomTitle hides.
        /// </summary>
        public bool HasSubtitle => !string.IsNullOrEmpty(SubTitle);

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }

                isEnabled = value;
                RaisePropertyChanged();
            }
        }

        public override string ToString()
        {
            // A Command X in category "Main" prints "X (Main)".
            return $"{Command} ({Category})";
        }
        

        public string CustomTitle
        {
            get
            {
                var result = Title;

                // A subtitle of "0" counts as none: Title "Cash" with SubTitle "3" gives "Cash
                // (3)", with "0" or empty just "Cash"; a null Title with "3" gives " (3)".
                if (!string.IsNullOrEmpty(SubTitle) && SubTitle != "0")
                {
                    result += $" ({SubTitle})";
                }

                return result;
            }
        }

        /// <summary>
        /// Lower-cases using the current culture and turns a null Title into an empty string.
        /// </summary>
        public string TileTitle => Title?.ToLower() ?? "";
    }

    /// <summary>
    /// Groups items under a name; replacing MenuItems raises a notice, while changes inside the
    /// collection are left to the collection type.
    /// </summary>
    public class PosMenuCategory : BindableBase
    {
        private string name;
        private ObservableCollectionEx<PosMenuItem> menuItems = new ObservableCollectionEx<PosMenuItem>();

        public string Name
        {
            get => name;
            set
            {
                if (string.Equals(name, value)) return;
                name = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollectionEx<PosMenuItem> MenuItems
        {
            get => menuItems;
            set
            {
                if (Equals(MenuItems, value)) return;
                menuItems = value;
                RaisePropertyChanged();
            }
        }
    }
}
