/*
 * Bindable tab model holding a header, a font icon, a tile menu and a selected flag. Each setter
 * returns early on an unchanged value, so bindings only hear of real changes.
 */
using Alvono.Base;
using Alvono.Base.Base.Enums;
using Alvono.Forms.Models;

namespace Lantetec.Domain.Models
{
    public class TabItem : BindableBase
    {
        #region Fields

        private bool _isSelected;
        private string header;
        private FontIconEnum icon;
        private TileMenuSource items;

        #endregion

        #region Properties

        public string Header
        {
            get => header;
            set
            {
                // Ordinal comparison, so 'Menu' and 'menu' differ and raise a change, while two
                // nulls count as equal.
                if (string.Equals(header, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                header = value;

                RaisePropertyChanged(nameof(Header));
            }
        }

        public FontIconEnum Icon
        {
            get => icon;
            set
            {
                if (icon == value)
                {
                    return;
                }

                icon = value;

                RaisePropertyChanged(nameof(Icon));
            }
        }

        public TileMenuSource Items
        {
            get => items;
            set
            {
                // Static object.Equals tolerates null on either side and uses TileMenuSource's
                // Equals override if it has one, else reference identity.
                if (Equals(items, value))
                {
                    return;
                }

                items = value;

                RaisePropertyChanged(nameof(Items));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                // Unlike the other setters, this one stores the value through
                // BindableBase.SetProperty, passing the field by reference instead of assigning it
                // directly.
                SetProperty(ref _isSelected, value);
            }
        }

        #endregion

    }
}
