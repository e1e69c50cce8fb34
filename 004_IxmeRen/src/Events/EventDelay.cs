#region Using Directives


#endregion

namespace IxmeRen.Events
{
    /// <summary>
    /// Only carries a delay value. Its Go is the inherited no-op.
    /// </summary>
    public class EventDelay : EventBase
    {
        /// <summary>
        /// Amount of time until next event begins
        /// </summary>
        public float Time;

        public EventDelay(float time)
        {
            Time = time;
        }
    }
}
