/*
 * Button attribute names for the navigation menu. Each member has an XmlName matching its name and
 * an explicit number from 0 to 6, so reordering the members changes neither.
 */
using Alvono.Base.Common.Attributes;

namespace Lantetec.Domain.NavigationMenu
{
    public enum ButtonAttribute
    {
        [XmlName("Parameter")]
        Parameter = 0,
        [XmlName("Text")]
        Text = 1,
        [XmlName("IconId")]
        IconId = 2,
        [XmlName("IconName")]
        IconName = 3,
        [XmlName("Price")]
        Price = 4,
        [XmlName("MessageId")]
        MessageId = 5,
        [XmlName("Return")]
        Return = 6
    }
}
