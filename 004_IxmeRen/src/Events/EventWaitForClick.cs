namespace IxmeRen.Events
{
    /// <summary>
    /// Wait for a mouse click before continuing
    /// </summary>
    public class EventWaitForClick : EventBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public EventWaitForClick()
        {
        }
    }
}
