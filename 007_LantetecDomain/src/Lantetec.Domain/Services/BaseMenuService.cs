/*
 * Builds the tile menu for one screen from a stored retail menu configuration. If no configuration
 * is stored, or if parsing or building throws, it uses the subclass's BuildClassicMenu instead.
 * Build parses the first configuration, looks up the menu named by MenuName and turns its buttons
 * into tiles. App buttons call a command property chosen by the button's Definition, Menu buttons
 * become groups whose sub-tiles are built only when requested, Back buttons step back, and any
 * other button goes to ProcessItem. The parsed menu sits in a static field shared by every
 * instance, and ValidateItems removes tiles that are disabled or that the user may not open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.NavigationMenu;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Services.SaleServices;

namespace Lantetec.Domain.Services
{
    public abstract class BaseMenuService
    {
        private readonly CommandFactory _commandFactory;
        private readonly BarcodeService _barcodeService;
        /// <summary>
        /// This field is static, so HasConfiguredMenu on any instance reflects the latest Build of
        /// any subclass.
        /// </summary>
        private static RetailMenu _retailMenu;
        private readonly ILocalizer _localizer;
        private readonly ILogService _logService;
        private readonly IMenuConfigurationRepository _menuConfigurationRepository;
        private readonly IGlobalState _globalState;

        protected abstract string MenuName { get; }

        public BaseMenuService(ILocalizer localizer,
            ILogService logService,            
            IMenuConfigurationRepository menuConfigurationRepository,
            IGlobalState globalState,
            CommandFactory commandFactory,
            BarcodeService barcodeService)
        {
            _localizer = localizer;
            _logService = logService;
            _menuConfigurationRepository = menuConfigurationRepository;
            _globalState = globalState;
            _commandFactory = commandFactory;
            _barcodeService = barcodeService;
        }

        public abstract IList<TileMenuItem> BuildClassicMenu();

        protected virtual TileMenuItem BackButton => null;

        public TileGroupSource Build()
        {
            IList<TileMenuItem> tiles = new List<TileMenuItem>();

            // Only the first stored configuration is used.
            var menuConfig = _menuConfigurationRepository.GetFirst();

            if (menuConfig != null)
            {
                try
                {
                    // The parsed menu is stored before the lookup, so it stays set even when
                    // MenuName is not found.
                    _retailMenu = RetailMenuParser.LoadText(menuConfig.MenuData);

                    var homeMenu = _retailMenu.GetMenu(MenuName);

                    // If the configuration has no menu with this name, tiles stays empty; the
                    // classic menu is not used in that case.
                    if (homeMenu != null)
                    {                        
                        BuildMenu(tiles, homeMenu, _retailMenu);

                        if (BackButton != null)
                        {
                            // The back button is put in front of the configured tiles.
                            tiles.Insert(0,BackButton);
                        }
                    }   
                }
                catch (Exception e)
                {
                    // Het opbouwen van een alternatief menu moet sowieso wel lukken
                    _logService.Exception<BaseMenuService>(e);
                    // Any tiles built before the failure are discarded and replaced by the classic
                    // menu.
                    tiles = BuildClassicMenu();                    
                }

            }
            else
            {
                tiles = BuildClassicMenu();
            }

            // Both the configured menu and the classic menu pass through the same access filter.
            return ValidateItems(tiles);
        }

        /// <summary>
        /// This returns false before any Build has parsed a configuration that contains MenuName.
        /// </summary>
        public bool HasConfiguredMenu()
        {
            var result = false;
            
            if (_retailMenu != null)
            {
                var homeMenu = _retailMenu.GetMenu(MenuName);

                if (homeMenu != null)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// By default buttons have no access code; subclasses can map a definition to one so that
        /// ValidateItems checks it.
        /// </summary>
        protected virtual PosAccessCodeEnum? GetAccessCode(string definition)
        {
            return null;
        }

        private void BuildMenu(IList<TileMenuItem> tiles, Menu homeMenu, RetailMenu retailMenu)
        {
            // Only MenuButton objects become tiles; other menu objects are skipped.
            foreach (var obj in homeMenu.MenuObjects)
            {
                // Er het twee soorten objecten, een knop en een submenu. Beide bestaan uit hetzelfde soort object.

                if (obj is MenuButton button)
                {
                    if (button.Function == ButtonCommand.App)
                    {
                        tiles.Add(AddTile(button, true, GetAccessCode(button.Definition), null, button.Text));
                    }

                    // Als het een menu is moeten we de submenu lijst ook opbouwen en mee geven met de tile zodat deze ook getoond kunnen worden

                    else if (button.Function == ButtonCommand.Menu)
                    {
                        // A group tile gets no command; opening it calls SubItemsFactory instead.
                        var menu = AddTile(button, false,null,null, button.Text);

                        menu.IsGroup = true;

                        // Sub-tiles are built when the factory is called, and recursively, so
                        // menus can be nested to any depth. The factory keeps the retailMenu it
                        // was given, so a later Build does not change it. An unknown submenu name
                        // gives an empty group.
                        menu.SubItemsFactory = () =>
                        {
                            var subMenu = retailMenu.GetMenu(button.Definition);

                            if (subMenu != null)
                            {
                                List<TileMenuItem> subItems = new List<TileMenuItem>();

                                BuildMenu(subItems, subMenu, retailMenu);

                                return new TileGroupSource(subItems);
                            }

                            return new TileGroupSource(new List<TileMenuItem>());
                        };

                        tiles.Add(menu);
                    }
                    else if (button.Function == ButtonCommand.Back)
                    {
                        // The back tile gets no title or icon; its command calls ExecuteCommand
                        // with the button's Definition.
                        tiles.Add(new TileMenuItem()
                        {
                            IsBackButton = true, Command = _commandFactory.CreateCommand<BaseMenuService>("TileMenuAction",
                                () => { ExecuteCommand(button); })
                        });
                    }
                    else
                    {
                        TileMenuItem menuItem = AddTile(button, true,null,null, button.Text);

                        // This replaces the ExecuteCommand command that AddTile set, so these
                        // buttons run ProcessItem instead.
                        menuItem.Command = _commandFactory.CreateCommand<BaseMenuService>($"Processing item {button.Definition}",
                            () => ProcessItem(button));

                        tiles.Add(menuItem);
                    }
                }
            }
            
        }

        /// <summary>
        /// The callers in this file pass button.Text as the title, so the localizer is used only
        /// when that text is null. The icon must match a FontIconEnum member name exactly;
        /// otherwise it falls back to the enum's default value.
        /// </summary>
        protected TileMenuItem AddTile(MenuButton button, bool invokeAction = true, PosAccessCodeEnum? access = null, bool? isEnabled = null, string title = null)
        {
            TileMenuItem tileMenu = new TileMenuItem()
            {
                IsBackButton = button.Function == ButtonCommand.Back,
                IsEnabled = isEnabled ?? true,
                Title = title ?? _localizer.Translate(button.Text),
                Icon = button.IconName == null
                    ? FontIconEnum.None
                    : Enum.GetValues(typeof(FontIconEnum)).Cast<FontIconEnum>()
                        .FirstOrDefault(x => x.ToString().Equals(button.IconName))
            };

            if (access.HasValue)
            {
                tileMenu.Access = access.Value;
            }

            // With invokeAction false, the tile has no command.
            if (invokeAction)
            {
                tileMenu.Command = _commandFactory.CreateCommand<BaseMenuService>("TileMenuAction", () => { ExecuteCommand(button); });
            }

            return tileMenu;
        }

        protected virtual Task ProcessItem(MenuButton menuButton)
        {
            return Task.CompletedTask;
        }

        protected TileGroupSource ValidateItems(IList<TileMenuItem> items)
        {
            // A tile is kept if it is enabled and meets one of three conditions: it has no access
            // code, MultiSignOn is set to any non-default mode, or the logged user has the code
            // (passed through ToIntString). With no logged user, restricted tiles are removed.
            return new TileGroupSource(items.Where(x => x.IsEnabled && 
                    (x.Access == null || _globalState.MultiSignOn != default(MultiSignOnEnum) || (_globalState.LoggedUser?.HasAccess(x.Access.ToIntString())?? false)) ));
        }

        /// <summary>
        /// Looks up a non-public instance property named by Definition on the runtime type and, if
        /// it is an ICommand, executes it with the button's Parameter. Public properties and
        /// unknown names do nothing.
        /// </summary>
        private void ExecuteCommand(MenuButton button)
        {
            (GetType().GetProperty(button.Definition, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(this) as System.Windows.Input.ICommand)?.Execute(button.Parameter);
        }
    }
}
