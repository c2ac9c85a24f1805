/*
 * Observable collection of tiles for a tile menu, with helpers to add tiles, put a single back
 * tile first and rebuild the contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Alvono.Forms.Models
{
    public class TileMenuSource : ObservableCollection<TileMenuItem>
    {
        /// <summary>
        /// Given an action, the new source starts with a back tile at index 0.
        /// </summary>
        public TileMenuSource(Action backButtonAction = null)
        {
            if (backButtonAction != null)
            {
                Insert(0, new TileMenuItem(backButtonAction, null, true));
            }
        }

        public TileMenuSource(IEnumerable<TileMenuItem> items)
        {
            AddMenuItems(items);
        }

        public void AddMenuItem(Action action, string buttonTitle)
        {
            Add(new TileMenuItem(action, buttonTitle));
        }

        public void AddMenuItems(IEnumerable<TileMenuItem> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Returns this for chaining; repeated calls are ignored while the first tile is a back
        /// tile, so only one sits at the front.
        /// </summary>
        public TileMenuSource AddBack(Action action)
        {
            if (Count > 0 && this[0].IsBackButton)
            {
                return this;
            }

            Insert(0, new TileMenuItem(action, null, true));

            return this;
        }

        public virtual void Reset()
        {
            // Items are copied before Clear empties the collection and then re-added, so observers
            // get a reset followed by one add per tile.
            var items = new List<TileMenuItem>(Items);
            Clear();
            AddMenuItems(items);
        }
    }
}
