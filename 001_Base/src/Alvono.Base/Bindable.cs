using Alvono.Base.BosBase;

namespace Alvono.Base
{
    public class Bindable : BindableBase
    {
        public Bindable() { }
    }
}
