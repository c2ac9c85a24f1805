using System;

namespace Alvono.Base.Common.Attributes
{
    // The name under which an enum value is written in a menu file (007's ButtonAttribute).
    [AttributeUsage(AttributeTargets.Field)]
    public class XmlNameAttribute : Attribute
    {
        public XmlNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
