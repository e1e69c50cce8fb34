/*
 * Base event type with an empty Go; subclasses override it.
 */
#region Using Directives


#endregion

namespace IxmeRen.Events
{
    public class EventBase
    {
        public virtual void Go(string param)
        {
        }
    }
}
