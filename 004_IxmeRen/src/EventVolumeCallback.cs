using MogreNewt;
using IxmeRen.Events;

namespace IxmeRen
{
    /// <summary>
    /// Contact of an object with an event volume: the volume's trigger runs its events (once, if
    /// it runs once). Objects pass through volumes.
    /// </summary>
    public class EventVolumeCallback : ContactCallback
    {
        public EventVolumeCallback()
        {
        }

        public override int UserProcess()
        {
            EventTriggerInfo info = m_body0.UserData as EventTriggerInfo;
            CreationObject obj = m_body1.UserData as CreationObject;
            if (info == null)
            {
                info = m_body1.UserData as EventTriggerInfo;
                obj = m_body0.UserData as CreationObject;
            }
            if (info != null && obj != null && info.ShouldRun)
            {
                info.RunAlready = true;
                EngineGameState gameState = obj.GameState;
                foreach (EventTrigger trigger in info.TriggerEvents)
                {
                    gameState.EventManager.ProcessLinkedEvent(trigger.ID, trigger.Param);
                    gameState.ProcessTriggeredEvent(obj, trigger.ID, trigger.Param);
                }
            }
            return 0;
        }
    }
}
