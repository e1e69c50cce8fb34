namespace IxmeRen.Events
{
   /// <summary>
   /// A trigger event
   /// </summary>
   public class EventTriggerEvent : EventBase
   {
      /// <summary>
      /// The event that this will trigger
      /// </summary>
      public string TriggeredEvent;

      /// <summary>
      /// Param so input can be customized
      /// </summary>
      public string Param;

      /// <summary>
      /// Both values are stored as given; no check is made here.
      /// </summary>
      public EventTriggerEvent(string triggeredEvent, string param)
         : base()
      {
         TriggeredEvent = triggeredEvent;
         Param = param;
      }
   }
}
