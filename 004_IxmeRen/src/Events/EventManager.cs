/*
 * Keeps named events and the triggers that launch them. There are three kinds of trigger: start
 * triggers run when Go is called; time triggers run once a set number of unpaused seconds has
 * passed; and box or ellipsoid volumes are static Newton bodies whose UserData holds the
 * EventTriggerInfo. Each trigger's TriggerEvents list names events by ID, and firing a trigger
 * calls EventInfo.Go for each one through ProcessLinkedEvent. Sequences inside an added EventInfo
 * send their trigger steps back here, so one event can start another by ID.
 */
using System.Collections.Generic;
using MogreNewt;
using Mogre;

namespace IxmeRen.Events {
    public class EventManager {
        private EngineGameState gameState;
        private World world;
        /// <summary>
        /// Volume bodies keyed by trigger ID; each trigger's data lives in its body's UserData, not
        /// in a separate table.
        /// </summary>
        private Dictionary<string, Body> eventTriggers;
        private Dictionary<string, EventInfo> eventInfos;
        private Dictionary<string, EventTriggerInfo> startTriggers;
        /// <summary>
        /// Each pair holds the trigger and the unpaused time, in seconds, after which it fires.
        /// </summary>
        private Dictionary<string, CEPair<EventTriggerInfo, float>> timeTriggers;
        private float timeElapsed;
        /// <summary>
        /// Whole-second part of timeElapsed at the last check, used to test time triggers only when
        /// a new second begins.
        /// </summary>
        private int timeElapsedSeconds;
        /// <summary>
        /// pausedStart records that Go(true) held back the start triggers, so the first
        /// Pause(false) runs them.
        /// </summary>
        private bool paused, pausedStart;
        private MaterialID eventVolumeMaterialID;

        public EngineGameState GameState {
            get { return gameState; }
        }

        public Dictionary<string, Body> EventTriggers {
            get { return eventTriggers; }
        }

        public Dictionary<string, EventInfo> EventInfos {
            get { return eventInfos; }
        }

        public Dictionary<string, EventTriggerInfo> StartTriggers {
            get { return startTriggers; }
        }

        public Dictionary<string, CEPair<EventTriggerInfo, float>> TimeTriggers {
            get { return timeTriggers; }
        }

        public MaterialID EventVolumeMaterialID {
            get { return eventVolumeMaterialID; }
            set { eventVolumeMaterialID = value; }
        }

        public EventManager(EngineGameState gameState, World world) {
            this.gameState = gameState;
            this.world = world;
            // AddNewID returns the existing ID when the name is already registered, so managers
            // sharing a MaterialIDManager share this material group.
            eventVolumeMaterialID = gameState.MaterialIDManager.AddNewID("EventVolumeMaterialID");
            eventTriggers = new Dictionary<string, Body>();
            eventInfos = new Dictionary<string, EventInfo>();
            startTriggers = new Dictionary<string, EventTriggerInfo>();
            timeTriggers = new Dictionary<string, CEPair<EventTriggerInfo, float>>();
        }

        /// <summary>
        /// Empties the tables only; nodes, entities and bodies made by AddBox and AddSphere stay in
        /// the scene and world, and the FrameStarted subscription stays.
        /// </summary>
        public void Clear() {
            eventTriggers.Clear();
            eventInfos.Clear();
            startTriggers.Clear();
            timeTriggers.Clear();
        }

        public void Pause(bool turnOn) {
            paused = turnOn;
            // Start triggers deferred by Go(true) run on the first unpause only; later Pause calls
            // just set the flag.
            if (!turnOn && pausedStart) {
                foreach (string key in startTriggers.Keys) {
                    EventTriggerInfo info = startTriggers[key];
                    if (info.ShouldRun) {
                        foreach (EventTrigger eventTrigger in info.TriggerEvents) {
                            ProcessLinkedEvent(eventTrigger.ID, eventTrigger.Param);
                        }
                        info.RunAlready = true;
                    }
                }

                pausedStart = false;
            }
        }

        public void Go() {
            Go(false);
        }

        /// <summary>
        /// Passing true defers start triggers until Pause(false) is called. Each call replaces
        /// the earlier FrameStarted subscription, so time triggers are checked once per frame.
        /// </summary>
        public void Go(bool pausedEvents) {
            if (!pausedEvents) {
                foreach (string key in startTriggers.Keys) {
                    EventTriggerInfo info = startTriggers[key];
                    if (info.ShouldRun) {
                        foreach (EventTrigger eventTrigger in info.TriggerEvents) {
                            ProcessLinkedEvent(eventTrigger.ID, eventTrigger.Param);
                        }
                        info.RunAlready = true;
                    }
                }
            } else {
                paused = true;
                pausedStart = true;
            }
            timeElapsed = 0;
            timeElapsedSeconds = 0;
            gameState.FrameStarted -= new EngineGameState.FrameHandler(GameState_FrameStarted);
            gameState.FrameStarted += new EngineGameState.FrameHandler(GameState_FrameStarted);
        }

        void GameState_FrameStarted(float elapsedTime) {
            // While paused the clock stops, so time triggers count only unpaused seconds.
            if (!paused) {
                timeElapsed += elapsedTime;
                // Triggers are tested only on the first frame of each new whole second, so firing
                // time rounds up to a second boundary. Example: a trigger at 2.5 is tested near
                // 2.0, where 2.0 > 2.5 fails, and fires at the check near 3.0.
                if ((int)timeElapsed > timeElapsedSeconds) {
                    foreach (string key in timeTriggers.Keys) {
                        CEPair<EventTriggerInfo, float> pair = timeTriggers[key];
                        if (pair.First.ShouldRun && timeElapsed > pair.Second) {
                            foreach (EventTrigger eventTrigger in pair.First.TriggerEvents) {
                                ProcessLinkedEvent(eventTrigger.ID, eventTrigger.Param);
                            }
                            pair.First.RunAlready = true;
                        }
                    }
                    // Stored after the loop, so a long frame that skips several seconds still
                    // gives one check.
                    timeElapsedSeconds = (int)timeElapsed;
                }
            }
        }

        public void AddEventInfo(EventInfo ei) {
            // Dictionary.Add throws for a repeated event ID.
            eventInfos.Add(ei.ID, ei);

            foreach (EventSequence sequence in ei.eventSequences) {
                sequence.EventTriggered += new EventSequence.EventTriggeredHandler(sequence_EventTriggered);
            }
        }

        /// <summary>
        /// Trigger steps naming an unknown event are dropped without any message.
        /// </summary>
        private void sequence_EventTriggered(string eventID, string param) {
            if (eventInfos.ContainsKey(eventID))
                eventInfos[eventID].Go(param);
        }

        /// <summary>
        /// Returns false and does nothing for an unknown ID; the trigger loops ignore the result,
        /// so an unmatched ID fails silently.
        /// </summary>
        public bool ProcessLinkedEvent(string id, string param) {
            if (eventInfos.ContainsKey(id)) {
                eventInfos[id].Go(param);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Searches start, time and then volume triggers, so an ID present in several tables
        /// resolves to the first match.
        /// </summary>
        private EventTriggerInfo GetEventTriggerInfo(string id) {
            if (startTriggers.ContainsKey(id))
                return startTriggers[id];
            else if(timeTriggers.ContainsKey(id))
                return timeTriggers[id].First;
            else if(eventTriggers.ContainsKey(id))
                return (EventTriggerInfo)eventTriggers[id].UserData;
            return null;
        }

        /// <summary>
        /// The trigger must already exist: for an unknown ID the lookup returns null and the Add
        /// throws NullReferenceException.
        /// </summary>
        public void AddTriggerEvent(string id, string eventID, string param) {
            EventTriggerInfo info = GetEventTriggerInfo(id);
            info.TriggerEvents.Add(new EventTrigger(eventID, param));
        }

        /// <summary>
        /// Untrigger lists are filled here, but nothing in this class reads them.
        /// </summary>
        public void AddUntriggerEvent(string id, string eventID, string param) {
            EventTriggerInfo info = GetEventTriggerInfo(id);
            info.UntriggerEvents.Add(new EventTrigger(eventID, param));
        }

        /// <summary>
        /// Duplicate IDs throw from Dictionary.Add; the two true flags fill the active and runOnce
        /// positions, in the same order AddBox passes them.
        /// </summary>
        public void AddStartTrigger(string eventTriggerID) {
            startTriggers.Add(eventTriggerID, new EventTriggerInfo(eventTriggerID,
                EventVolumeTypes.None, true, true));
        }

        public void AddTimeTrigger(string eventTriggerID, float time) {
            timeTriggers.Add(eventTriggerID,
                new CEPair<EventTriggerInfo, float>(
                new EventTriggerInfo(eventTriggerID, EventVolumeTypes.None, true, true), time));
        }

        public string AddBox(Vector3 position, Vector3 size,
            string eventTriggerID, string material,
            bool active, bool runOnce) {
            // The trigger ID is also the entity name and, with "_Node" appended, the node name, so
            // it must be unique among scene objects too.
            string name = eventTriggerID;
            Entity ent = gameState.SceneMgr.CreateEntity(name, Mogre.SceneManager.PrefabType.PT_CUBE);
            SceneNode node = gameState.SceneMgr.RootSceneNode.CreateChildSceneNode(name + "_Node");
            node.AttachObject(ent);
            node.SetScale(size);
            ent.CastShadows = false;
            ent.SetMaterialName(material);
            // The node scales the cube prefab, so the collision box is the prefab's bounding size
            // times the scale: a prefab S units wide scaled by (1, 2, 1) gives S by 2S by S.
            Vector3 boxSize = size * (ent.BoundingBox.Size);

            Collision coll = new MogreNewt.CollisionPrimitives.Box(world, boxSize);
            Body body = new Body(world, coll, 7);
            // The collision shape is released once the body has been built from it.
            coll.Dispose();
            // Zero mass makes a static Newton body, so the volume stays where it is placed below.
            float mass = 0.0f;
            Vector3 inertia = MogreNewt.MomentOfInertia.CalcBoxSolid(mass, boxSize);

            body.AttachToNode(node);
            body.SetMassMatrix(mass, inertia);
            body.SetPositionOrientation(position, Quaternion.IDENTITY);
            body.IsGravityEnabled = false;
            // Putting the body in the event-volume group lets material pairs registered for
            // eventVolumeMaterialID govern how other bodies meet the volume.
            body.MaterialGroupID = eventVolumeMaterialID;
            body.UserData = new EventTriggerInfo(eventTriggerID,
                EventVolumeTypes.Box, active, runOnce);
            eventTriggers.Add(eventTriggerID, body);

            return name;
        }

        public string AddSphere(Vector3 position, Vector3 size,
            string eventTriggerID, string material,
            bool active, bool runOnce) {
            // Unlike AddBox, the scene name comes from gameState.Counter, so the returned name
            // differs from eventTriggerID, while the trigger is still keyed by eventTriggerID.
            string name = "EventVolume_" + gameState.Counter;
            Entity ent = gameState.SceneMgr.CreateEntity(name, Mogre.SceneManager.PrefabType.PT_SPHERE);
            SceneNode node = gameState.SceneMgr.RootSceneNode.CreateChildSceneNode(name + "_Node");
            node.AttachObject(ent);
            node.SetScale(size);
            ent.SetMaterialName(material);
            // Ellipsoid takes radii, so the scaled bounding size is halved.
            Vector3 boxSize = size * (ent.BoundingBox.Size) / 2;

            Collision coll = new MogreNewt.CollisionPrimitives.Ellipsoid(world, boxSize);
            Body body = new Body(world, coll, 7);
            coll.Dispose();
            float mass = 0.0f;
            Vector3 inertia = MogreNewt.MomentOfInertia.CalcBoxSolid(mass, boxSize);

            body.AttachToNode(node);
            body.SetMassMatrix(mass, inertia);
            body.SetPositionOrientation(position, Quaternion.IDENTITY);
            body.IsGravityEnabled = false;
            body.MaterialGroupID = eventVolumeMaterialID;
            body.UserData = new EventTriggerInfo(eventTriggerID,
                EventVolumeTypes.Sphere, active, runOnce);
            eventTriggers.Add(eventTriggerID, body);

            return name;
        }
    }
}
