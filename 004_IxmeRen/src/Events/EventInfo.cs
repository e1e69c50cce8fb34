/*
 * Holds the event system's data: an event's ordered sequences, the triggers that fire events, and
 * two event actions. EventInfo.Go hands its own ID and the caller's parameter to each sequence in
 * list order. EventTriggerInfo keeps the flags that decide whether a trigger may fire, and the
 * caller sets RunAlready after firing so that a run-once trigger stops. EventPlayAudio and
 * EventLoadLevel ignore the parameter and act through the game state they were built with.
 */
using System.Collections.Generic;

namespace IxmeRen.Events
{
    /// <summary>An event: the sequences that run, in order, when it is triggered.</summary>
    public class EventInfo
    {
        /// <summary>
        /// The list is public, so sequences added here directly or through AddSequence both run, in
        /// insertion order; a sequence added twice runs twice.
        /// </summary>
        public List<EventSequence> eventSequences = new List<EventSequence>();

        public EventInfo(string id)
        {
            ID = id;
        }

        public string ID { get; private set; }

        public void AddSequence(EventSequence sequence)
        {
            eventSequences.Add(sequence);
        }

        public void Go(string param)
        {
            // An event with no sequences does nothing when triggered.
            foreach (EventSequence sequence in eventSequences)
                sequence.Go(ID, param);
        }
    }

    public enum EventVolumeTypes
    {
        None,
        Box,
        Sphere,
    }

    /// <summary>
    /// A trigger (start, time or volume) and the events it triggers and untriggers. A trigger
    /// that runs once stops running after it has run.
    /// </summary>
    public class EventTriggerInfo
    {
        public List<EventTrigger> TriggerEvents = new List<EventTrigger>();
        public List<EventTrigger> UntriggerEvents = new List<EventTrigger>();

        public EventTriggerInfo(string id, EventVolumeTypes volumeType, bool active, bool runOnce)
        {
            ID = id;
            VolumeType = volumeType;
            Active = active;
            RunOnce = runOnce;
        }

        public string ID { get; private set; }
        public EventVolumeTypes VolumeType { get; private set; }
        public bool Active { get; set; }
        public bool RunOnce { get; private set; }
        public bool RunAlready { get; set; }

        public bool ShouldRun
        {
            // Example: Active true, RunOnce true, RunAlready false gives true; once RunAlready is
            // set it gives false. An inactive trigger never runs, and RunAlready has no effect
            // while RunOnce is false.
            get { return Active && !(RunOnce && RunAlready); }
        }
    }

    /// <summary>Plays a loaded sound or music.</summary>
    public class EventPlayAudio : EventBase
    {
        private EngineGameState gameState;

        public string AudioID;

        public EventPlayAudio(EngineGameState gameState, string id)
        {
            this.gameState = gameState;
            AudioID = id;
        }

        public override void Go(string param)
        {
            // The parameter is not used, so every trigger of this event plays the same audio.
            gameState.Sound.PlayAudio(AudioID);
        }
    }

    /// <summary>Loads another level file.</summary>
    public class EventLoadLevel : EventBase
    {
        private EngineGameState gameState;

        public string LevelID;

        public EventLoadLevel(EngineGameState gameState, string id)
        {
            this.gameState = gameState;
            LevelID = id;
        }

        public override void Go(string param)
        {
            // The parameter is not used; the level comes only from LevelID.
            gameState.LoadLevel(LevelID);
        }
    }
}
