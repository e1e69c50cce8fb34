namespace IxmeRen.Events
{
    /// <summary>
    /// Event carrying a return value
    /// </summary>
    public class EventReturn : EventBase
    {
        /// <summary>
        /// Returned text; may be null if constructed with null.
        /// </summary>
        public string Value;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">The value to return</param>
        public EventReturn(string value)
        {
            Value = value;
        }
    }
}
