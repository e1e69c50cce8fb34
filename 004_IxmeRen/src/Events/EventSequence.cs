/*
 * Runs an ordered list of EventBase steps as one script. Go copies the list into a work queue, and
 * RunEvents consumes that queue from the front. Ordinary steps run at once, and trigger steps
 * raise EventTriggered for the EventManager to route. A delay or wait-for-click step saves the
 * current parameter and leaves, having subscribed a handler that later calls RunEvents to resume
 * the rest of the queue; a return step raises Returned and stops. The constructor subscribes to
 * FrameStarted to keep a running clock that tells clicks apart.
 */
using System.Collections.Generic;

namespace IxmeRen.Events {
    public class EventSequence {
        public delegate void EventReturnedHandler(string value);
        public delegate void EventStartedHandler(string callerID, string value);
        public delegate void EventTriggeredHandler(string eventID, string param);
        
        
        private List<EventBase> events;
        private List<EventBase> eventsRunning;
        private EventManager eventManager;
        private bool waiting;
        private float totalElapsedTime, lastClick;
        private string paramSaved;
        /// <summary>
        /// Seconds left on the current delay step; Delay_FrameStarted counts it down to zero.
        /// </summary>
        public float Delayed;

        public List<EventBase> Events {
            get { return events; }
        }

        public event EventReturnedHandler Returned;
        public event EventStartedHandler Started;
        public event EventTriggeredHandler EventTriggered;

        public EventSequence(EventManager eventManager) {
            this.eventManager = eventManager;
            events = new List<EventBase>();
            eventsRunning = new List<EventBase>();
            eventManager.GameState.FrameStarted += new EngineGameState.FrameHandler(GameState_FrameStarted);
        }

        public void AddEvent(EventBase e) {
            events.Add(e);
        }


        public void Go(string callerID, string param) {
            if (Started != null)
                Started(callerID, param);
            // Starting again discards whatever remained of an earlier run and begins from the
            // first step.
            eventsRunning.Clear();
            foreach (EventBase eventInfo in events) {
                eventsRunning.Add(eventInfo);
            }

            RunEvents(param);
        }

        public void RunEvents(string param) {
            while (eventsRunning.Count > 0) {
                EventBase currEvent = eventsRunning[0];
                eventsRunning.RemoveAt(0);
                if (currEvent is EventTriggerEvent) {
                    if (EventTriggered != null) {
                        string eventID = ((EventTriggerEvent)currEvent).TriggeredEvent;
                        // A step Param of "%" passes the current parameter on; any other value
                        // replaces it for this step and every later step. Example: Go with "a",
                        // followed by trigger steps "%" and "b", triggers with "a" and then "b".
                        if (((EventTriggerEvent)currEvent).Param != "%")
                            param = ((EventTriggerEvent)currEvent).Param;
                        EventTriggered(eventID, param);
                    }
                }
                else if (currEvent is EventDelay) {
                    paramSaved = param;
                    Delayed = ((EventDelay)currEvent).Time;
                    eventManager.GameState.FrameStarted += new EngineGameState.FrameHandler(Delay_FrameStarted);
                    // Returning here leaves the rest of the queue in eventsRunning for
                    // Delay_FrameStarted to resume.
                    return;
                }
                else if (currEvent is EventWaitForClick) {
                    paramSaved = param;
                    waiting = true;
                    eventManager.GameState.controls[MOIS.MouseButtonID.MB_Left].MouseDown += new MouseControl.MouseEventHandler(MouseDown);
                    return;
                }
                else if (currEvent is EventReturn) {
                    if (Returned != null)
                        Returned(((EventReturn)currEvent).Value);
                    return;
                }
                else {
                    currEvent.Go(param);
                }
            }
        }

        void MouseDown(MOIS.MouseButtonID pressed, float x, float y){
            // A click at the same clock value as the one that last resumed this sequence is
            // ignored, so one press cannot pass two wait-for-click steps in a row.
            if (lastClick == totalElapsedTime)
                return;
            
            if (waiting) {
                lastClick = totalElapsedTime;
                eventManager.GameState.controls[MOIS.MouseButtonID.MB_Left].MouseDown -= MouseDown;
                waiting = false;
                string save = paramSaved;
                paramSaved = null;
                RunEvents(save);
            }
        }

        void GameState_FrameStarted(float elapsedTime) {
            totalElapsedTime += elapsedTime;
        }

        /// <summary>
        /// Each frame's time is taken off the delay, and the remaining steps resume on the frame it
        /// reaches zero. The handler unsubscribes first, so a later delay step can subscribe again.
        /// </summary>
        void Delay_FrameStarted(float elapsedTime) {
            if (Delayed > 0)
                Delayed -= elapsedTime;

            if (Delayed <= 0) {
                eventManager.GameState.FrameStarted -= Delay_FrameStarted;
                Delayed = 0;
                string save = paramSaved;
                paramSaved = null;
                RunEvents(save);
            }
        }
    }
}
