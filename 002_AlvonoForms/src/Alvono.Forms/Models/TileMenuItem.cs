/*
 * Describes one tile of the tile menu: its command, title, icon, colours and access level and, for
 * group tiles, a sub-item factory plus actions run before entering and after leaving the group.
 */
using Alvono.Base.Base.Enums;
using System;
using Xamarin.Forms;
using System.Windows.Input;

namespace Alvono.Forms.Models
{
    public class TileMenuItem
    {
        public bool IsEnabled { get; set; } = true;
        /// <summary>
        /// The default factory gives an empty sub-menu.
        /// </summary>
        public Func<TileMenuSource> SubItemsFactory { get; set; } = () => new TileMenuSource();

        /// <summary>
        /// Read from application resources at construction, so Application.Current must exist and
        /// define PrimaryColor; the back-tile constructor also needs RedColor.
        /// </summary>
        public Color Background { get; set; } =
            (Color) Application.Current.Resources["PrimaryColor"];


        public TileMenuItem()
        {
        }

        public TileMenuItem(Action action, string title)
        {
            Command = new SimpleCommand(action);
            Title = title;
        }

        /// <summary>
        /// IsBackButton defaults to true, so passing only an action makes a red back tile; passing
        /// an action and a title string picks the other constructor instead.
        /// </summary>
        public TileMenuItem(Action command, string id = null, bool isBackButton = true)
        {
            Command = new SimpleCommand(command);
            IsBackButton = isBackButton;
            Id = id;
            if (isBackButton)
            {
                Background = (Color) Application.Current.Resources["RedColor"];
            }
        }


        public ICommand Command { get; set; }
        public string Title { get; set; }
        public bool IsBackButton { get; set; }
        public FontIconEnum Icon { get; set; }
        public bool IsGroup { get; set; }
        public string Id { get; set; }
        public PosAccessCodeEnum? Access { get; set; }
        public Action PostAction { get; set; }
        public Action PreAction { get; set; }
    }
}
