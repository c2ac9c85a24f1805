/*
 * Wraps an integer action-handler code in a class that converts implicitly to and from int, so a
 * code can be passed wherever either form is expected; the derived class adds a forms-specific
 * code above the base values.
 */
namespace Alvono.Forms.Enums
{
    public class ActionHandlerBaseType
    {
        public ActionHandlerBaseType(int value)
        {
            this.Value = value;
        }

        public static implicit operator int(ActionHandlerBaseType cType)
        {
            return cType.Value;
        }
        
        public static implicit operator ActionHandlerBaseType(int value)
        {
            return new ActionHandlerBaseType(value);
        }
        
        public int Value { get; set; }
        public const int Route = 1;
        public const int RefreshRoute = 2;
    }

    public class ActionHandlerFormsType : ActionHandlerBaseType
    {
        public ActionHandlerFormsType(int value) : base(value)
        {

        }

        public const int PageEventAppearing = 100;
    }
}
