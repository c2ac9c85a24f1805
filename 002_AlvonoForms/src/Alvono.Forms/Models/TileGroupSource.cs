/*
 * Tile menu that turns group tiles into drill-down navigation: tapping a group replaces this
 * collection's contents with the group's sub-items, led by a back tile that restores the top-level
 * groups. The same instance is cleared and refilled, so bound views follow the change, and
 * SourceChanged fires after each refill. Reset returns to the top level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alvono.Forms.Localization;
using Xamarin.Forms;

namespace Alvono.Forms.Models
{
    public class TileGroupSource : TileMenuSource
    {
        private readonly IEnumerable<TileMenuItem> _groups;

        public TileGroupSource(IEnumerable<TileMenuItem> groups) : base()
        {
            _groups = groups;
            SetupSource(groups);
        }

        private void SetupSource(IEnumerable<TileMenuItem> groups)
        {
            foreach (var tileMenuItem in groups)
            {
                if (tileMenuItem.IsGroup)
                {
                    // The group's own Command is replaced; PreAction runs before entering and
                    // PostAction only after going back.
                    tileMenuItem.Command = new SimpleCommand(() =>
                        {
                            tileMenuItem.PreAction?.Invoke();
                            Clear();
                            var subMenu = tileMenuItem.SubItemsFactory();
                            // The factory is called afresh on every tap; nested groups in the
                            // sub-menu get the same wiring, with their back tile returning to that
                            // sub-menu.
                            SetupSource(subMenu.AddBack(() =>
                            {
                                Clear();
                                // Going back rebuilds from the captured top-level list, which
                                // rewires the group commands again.
                                SetupSource(groups);
                                tileMenuItem.PostAction?.Invoke();
                            }));
                        }
                    );
                }

                Add(tileMenuItem);
            }

            SourceChanged?.Invoke(this, EventArgs.Empty);
        }

        public TileGroupSource AddBack(Action action)
        {
            // At most one back tile, kept at index 0.
            if (Count > 0 && this[0].IsBackButton)
            {
                return this;
            }

            Insert(0, new TileMenuItem(action, null, true));

            return this;
        }

        public event EventHandler SourceChanged;

        public override void Reset()
        {
            Clear();
            SetupSource(_groups);
        }
    }
}
