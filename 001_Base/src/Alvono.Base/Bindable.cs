/*
 * Concrete subclass of BindableBase with a public parameterless constructor and no members of its
 * own.
 */
namespace Alvono.Base
{
    public class Bindable : BindableBase
    {
        public Bindable() { }
    }
}
