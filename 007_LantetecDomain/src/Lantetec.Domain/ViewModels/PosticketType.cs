/*
 * A data holder that pairs a display name with a runtime Type; it has no behaviour.
 */
namespace Lantetec.Domain.ViewModels {
    using System;

    public class PosticketType
    {
        public string Name
        {
            get;
            set;
        }

        public Type Type
        {
            get;
            set;
        }

    }
}
