/*
 * Reads and writes a level as an XML document. Its Level root names a scene file and holds
 * ObjectList, EventTriggerList, EventList and AudioList sections. Load parses the file, loads a
 * referenced .scene through a DotSceneLoader, builds objects, triggers, event sequences and audio
 * through the game state's managers, and then calls the virtual Load hook. Save writes the same
 * state back in the same section order and ends with the virtual Save hook. Subclasses extend the
 * format through protected virtual hooks for each object, event and collision, and once for the
 * whole document.
 */
namespace IxmeRen
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml;

    using Mogre;

    using MogreNewt;

    using IxmeRen.Events;
    using IxmeRen.Scenes;

    public partial class LevelData
    {
        /// <summary>
        /// These are copied from the game state in the constructor. The scene manager is searched
        /// for entities when saving and is passed to the scene loader when loading.
        /// </summary>
        protected SceneManager sceneManager;
        protected World world;
        protected EngineGameState gameState;

        /// <summary>
        /// Created only when Load finds a .scene filename and otherwise stays null, which Dispose
        /// checks for.
        /// </summary>
        private DotSceneLoader sceneLoader;

        /// <summary>
        /// Holds the position, orientation and scale read from a Location-style node. A part whose
        /// child element is missing keeps its default value.
        /// </summary>
        protected class LocationData
        {
            public Vector3 Position;
            public Quaternion Orientation;
            public Vector3 Scale;
        }

        public LevelData(EngineGameState gameState)
        {
            this.sceneManager = gameState.SceneMgr;
            this.world = gameState.World;
            this.gameState = gameState;
        }

        /// <summary>
        /// Releases the scene loader if one was created. If Load never reached a .scene file, there
        /// is nothing to release.
        /// </summary>
        public void Dispose()
        {
            if (this.sceneLoader != null)
            {
                this.sceneLoader.Dispose();
            }
        }

        #region Loading

        /// <summary>
        /// Returns true when every section loads. Returns false after a message box reports an
        /// error. An SEHException that did not come from Ogre is rethrown.
        /// </summary>
        public bool Load(string filename)
        {
            // Each call registers a new terrain material ID before the document is read, and that
            // ID is handed to the scene loader.
            MaterialID terrainID = this.gameState.MaterialIDManager.AddNewID(MaterialTypes.Terrain);
            var doc = new XmlDocument();
            // With no resolver set, external resources that the document references are not
            // fetched while it loads.
            doc.XmlResolver = null;
            try
            {
                CEDebug.WriteLine("Loading level " + filename);

                doc.Load(filename);
                // If the root element is not Level, level is null and the attribute access throws.
                // The general catch below reports this and returns false.
                XmlNode level = doc.SelectSingleNode("/Level");
                if (level.Attributes["Filename"] != null)
                {
                    string dotscene = level.Attributes["Filename"].Value;
                    // Both checks ignore case, so "map.SCENE" loads through the scene loader. A
                    // name ending in .osm, or any other extension, skips scene loading but is
                    // still recorded in SceneFile.
                    if (!dotscene.EndsWith(".osm", true, null) && dotscene.EndsWith(".scene", true, null))
                    {
                        this.sceneLoader = new DotSceneLoader(this.gameState, world, terrainID);
                        // The handlers are attached before ParseDotScene so that the virtual
                        // collision hooks see every collision the parse reports.
                        this.sceneLoader.CollisionLoading += this.sceneLoader_CollisionLoading;
                        this.sceneLoader.CollisionLoaded += this.sceneLoader_CollisionLoaded;
                        this.sceneLoader.ParseDotScene(dotscene, "General", this.sceneManager);
                    }
                    // Recorded even when no scene was parsed, so that Save writes the same
                    // Filename back.
                    this.gameState.SceneFile = dotscene;
                }

                //Load Objects
                LoadObjects(doc);
                //Load Event Triggers
                LoadEventTriggers(doc);
                //Load EventList
                LoadEventList(doc);
                //Load Audio Files
                LoadAudioFiles(doc);

                // The subclass hook runs last, after objects, triggers, events and audio already
                // exist.
                Load(doc);

                return true;
            }
            catch (SEHException) // When Mogre throws an exception, it throws it as an SEHException
            {
                // Mogre reports native errors as SEHException. IsThrown tells whether the last one
                // came from Ogre; if it did, the description is shown and loading reports failure.
                if (OgreException.IsThrown)
                {
                    CEDebug.WriteLine(OgreException.LastException.FullDescription);
                    // A duplicate name gets a shorter message built from the plain Description
                    // instead of the full description.
                    if (OgreException.LastException.Number == OgreException.ExceptionCodes.ERR_DUPLICATE_ITEM)
                    {
                        CEDebug.WriteLine("Duplicate object name: " + OgreException.LastException.Description);
                        MessageBox.Show("Duplicate object name: " + OgreException.LastException.Description,
                                                "An exception has occured!",
                                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        CEDebug.WriteLine(OgreException.LastException.FullDescription);
                        MessageBox.Show(OgreException.LastException.FullDescription,
                                                "An exception has occured!",
                                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return false;
                }
                else
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Any other failure ends here, including malformed XML, a missing required
                // attribute, an unparseable number and an unknown event type thrown below. Nothing
                // created before the failure is undone here.
                CEDebug.WriteLine("Error loading XML document (" + filename + "): " + ex);
                MessageBox.Show("Error loading XML document (" + filename + "): " + ex);
                return false;
            }
        }

        /// <summary>
        /// Forwards each collision the scene loader finishes to the virtual hook.
        /// </summary>
        private void sceneLoader_CollisionLoaded(string name, Entity entity, Body body)
        {
            this.CollisionLoaded(name, entity, body);
        }

        protected virtual void CollisionLoaded(string name, Entity entity, Body body)
        {
        }

        /// <summary>
        /// Lets subclasses supply a collision body for a scene entity. The loader gets back both
        /// the returned body and the shouldLoadCollisions flag.
        /// </summary>
        private Body sceneLoader_CollisionLoading(string name, SceneNode node, Entity entity, ref bool shouldLoadCollisions)
        {
            return this.LoadCollision(name, node, entity, ref shouldLoadCollisions);
        }

        /// <summary>
        /// By default returns no body and sets shouldLoadCollisions to true.
        /// </summary>
        protected virtual Body LoadCollision(string name, SceneNode node, Entity entity, ref bool shouldLoadCollisions)
        {
            shouldLoadCollisions = true;
            return null;
        }

        protected virtual void Load(XmlDocument doc)
        {
        }

        #endregion

        #region Saving

        /// <summary>
        /// Writes the sections in the same order Load reads them, as indented UTF-16
        /// (Encoding.Unicode). Returns false after a message box if any exception occurs.
        /// </summary>
        public bool Save(string filename)
        {
            try
            {
                var writer = new XmlTextWriter(filename, System.Text.Encoding.Unicode);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("Level");
                // SceneFile is written as Filename so that a reload parses the same scene.
                writer.WriteAttributeString("Filename", this.gameState.SceneFile);

                SaveObjects(writer);
                SaveEventTriggers(writer);
                SaveEventList(writer);
                SaveAudioFiles(writer);

                Save(writer);

                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Flush();
                writer.Close();

                return true;
            }
            catch (Exception ex)
            {
                CEDebug.WriteLine("Error saving XML document: " + ex);
                MessageBox.Show("Error saving XML document: " + ex);
                return false;
            }
        }

        protected virtual void Save(XmlTextWriter writer)
        {
        }

        #endregion

        #region Objects

        #region Loading Objects

        /// <summary>
        /// The built-in reader builds each Object element first. The element and the created object
        /// are then passed to the virtual LoadObject hook.
        /// </summary>
        private void LoadObjects(XmlDocument doc)
        {
            XmlNodeList objs = doc.SelectNodes("/Level/ObjectList/Object");
            CreationObject co;
            foreach (XmlNode n in objs)
            {
                co = LoadObject_Internal(n);
                LoadObject(n, co);
            }
        }

        /// <summary>
        /// The ID, Filename and Material attributes and the Type element are required. A missing
        /// Type throws, and a Type name that is not an ObjectTypes member makes Enum.Parse throw.
        /// MaterialType is optional and falls back to Default.
        /// </summary>
        private CreationObject LoadObject_Internal(XmlNode n)
        {
            string id = n.Attributes["ID"].Value;
            string filename = n.Attributes["Filename"].Value;
            string material = n.Attributes["Material"].Value;
            XmlNode location = n["Location"];
            // The Location element is required, because GetLocationDataFromNode dereferences the
            // node it receives.
            LocationData ld = GetLocationDataFromNode(location);

            MaterialTypes mtype = MaterialTypes.Default;
            if (n["MaterialType"] != null)
            {
                mtype = (MaterialTypes)Enum.Parse(typeof(MaterialTypes), n["MaterialType"].InnerText);
            }

            ObjectTypes otype;
            CreationObject co = null;
            if (n["Type"] != null)
            {
                otype = (ObjectTypes)Enum.Parse(typeof(ObjectTypes), n["Type"].InnerText);
                switch (otype)
                {
                    // Characters are built without a position and get Position and Orientation
                    // assigned afterwards. Every other type receives them through the constructor,
                    // along with -1.
                    case ObjectTypes.NonPlayerCharacter:
                        co = new Characters.CharacterBase(this.gameState, id, filename, material, ld.Scale, mtype, CollisionTypes.Box);
                        co.Position = ld.Position;
                        co.Orientation = ld.Orientation;
                        break;
                    default:
                        co = new CreationObject(this.gameState, id, filename, material, ld.Position, ld.Orientation, ld.Scale, -1, mtype, CollisionTypes.Box);
                        break;
                }
            }
            else
            {
                throw new Exception("Object " + id + " has no Type.");
            }

            XmlNodeList nodeAnimations = n.SelectNodes("Animation");
            foreach (XmlNode nAnim in nodeAnimations)
            {
                string anim_id = nAnim.Attributes["ID"].Value;

                XmlNodeList nodeFrames = nAnim.SelectNodes("Frame");
                foreach (XmlNode nFrame in nodeFrames)
                {
                    string frame_time = nFrame.Attributes["Time"].Value;
                    LocationData lData = GetLocationDataFromNode(nFrame);
                }
            }

            return co;
        }

        protected virtual void LoadObject(XmlNode n, CreationObject obj)
        {
        }

        #endregion

        #region Saving Objects

        /// <summary>
        /// Saves only entities whose UserObject is a CreationObject. It skips the object with ID
        /// "Player" and any entity whose name starts with Deformed___. For example, an entity named
        /// "Deformed___Rock1" that holds a CreationObject with ID "Rock1" is not written.
        /// </summary>
        private void SaveObjects(XmlTextWriter writer)
        {
            writer.WriteStartElement("ObjectList");

            SceneManager.MovableObjectIterator it = this.sceneManager.GetMovableObjectIterator("Entity");
            while (it.MoveNext())
            {
                if (it.Current is Entity && ((Entity)it.Current).UserObject is CreationObject)
                {
                    CreationObject co = (CreationObject)((Entity)it.Current).UserObject;
                    if (co.ID != "Player" &&
                        !(it.Current.Name.StartsWith("Deformed___")))
                    {
                        SaveObject_Internal(writer, co);
                        SaveObject(writer, co);
                    }
                }
            }

            writer.WriteEndElement();
        }

        protected virtual void SaveObject(XmlTextWriter writer, CreationObject obj)
        {
        }

        /// <summary>
        /// Writes the layout that LoadObject_Internal reads back: ID, Filename and Material
        /// attributes, Type and MaterialType elements, and a Location holding Scale, Orientation
        /// and Position. Numbers are formatted with the current culture, the same culture
        /// float.Parse uses when loading.
        /// </summary>
        private void SaveObject_Internal(XmlTextWriter writer, CreationObject co)
        {
            writer.WriteStartElement("Object");
            writer.WriteAttributeString("ID", co.ID);
            writer.WriteAttributeString("Filename", co.Filename);
            writer.WriteAttributeString("Material", co.Material);
            writer.WriteElementString("Type", co.Type.ToString());
            writer.WriteElementString("MaterialType", co.MaterialType.ToString());
            writer.WriteStartElement("Location");
            writer.WriteStartElement("Scale");
            writer.WriteAttributeString("x", co.Scale.x.ToString());
            writer.WriteAttributeString("y", co.Scale.y.ToString());
            writer.WriteAttributeString("z", co.Scale.z.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("Orientation");
            writer.WriteAttributeString("x", co.Orientation.x.ToString());
            writer.WriteAttributeString("y", co.Orientation.y.ToString());
            writer.WriteAttributeString("z", co.Orientation.z.ToString());
            writer.WriteAttributeString("w", co.Orientation.w.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("Position");
            writer.WriteAttributeString("x", co.Position.x.ToString());
            writer.WriteAttributeString("y", co.Position.y.ToString());
            writer.WriteAttributeString("z", co.Position.z.ToString());
            // These three calls close Position, then Location, then Object.
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        #endregion

        #endregion

        /// <summary>
        /// Gets the Vector3 from the Attributes of a node in the XmlDocument
        /// <example>
        /// <XmlNode>
        ///     <location x="" y="" z=""/>
        /// </XmlNode>
        /// i.e. GetVector3FromAttributes(n["location"]);
        /// </example>
        /// </summary>
        protected Vector3 GetVector3FromAttributes(XmlNode node)
        {
            // A missing node yields (1, 1, 1), not zero. A parse failure returns the same value
            // after showing the message box.
            if (node == null)
                return Vector3.UNIT_SCALE;
            try
            {
                float x = float.Parse(node.Attributes["x"].Value);
                float y = float.Parse(node.Attributes["y"].Value);
                float z = float.Parse(node.Attributes["z"].Value);
                return new Vector3(x, y, z);
            }
            catch (Exception e)
            {
                MessageBox.Show("Could not load attribute: " + node.Name + "\n\n" + e);
            }
            return Vector3.UNIT_SCALE;
        }

        /// <summary>
        /// Reads the x, y, z and w attributes but passes them to the constructor in w, x, y, z
        /// order. For example, x=0 y=0 z=0 w=1 gives the identity rotation. On a parse failure it
        /// shows a message and returns IDENTITY.
        /// </summary>
        protected Quaternion GetQuaternionFromAttributes(XmlNode node)
        {
            try
            {
                float x = float.Parse(node.Attributes["x"].Value);
                float y = float.Parse(node.Attributes["y"].Value);
                float z = float.Parse(node.Attributes["z"].Value);
                float w = float.Parse(node.Attributes["w"].Value);
                return new Quaternion(w, x, y, z);
            }
            catch (Exception e)
            {
                MessageBox.Show("Could not load attribute: " + node.Name + "\n\n" + e);
            }
            return Quaternion.IDENTITY;
        }

        #region Event Loading

        /// <summary>
        /// Each EventTrigger needs ID and Type attributes. Active defaults to true and RunOnce to
        /// false when absent. An unknown Type registers no trigger, but its TriggerEvent and
        /// UntriggerEvent children are still added under the ID.
        /// </summary>
        private void LoadEventTriggers(XmlDocument doc)
        {
            XmlNodeList nEvents = doc.SelectNodes("/Level/EventTriggerList/EventTrigger");
            foreach (XmlNode n in nEvents)
            {
                string id = n.Attributes["ID"].Value;
                bool active = true;
                if (n.Attributes["Active"] != null)
                {
                    active = bool.Parse(n.Attributes["Active"].Value);
                }
                bool runOnce = false;
                if (n.Attributes["RunOnce"] != null)
                {
                    runOnce = bool.Parse(n.Attributes["RunOnce"].Value);
                }

                string type = n.Attributes["Type"].Value;
                switch (type)
                {
                    case "Area":
                        string collis = null;
                        if (n["Collision"] != null)
                        {
                            collis = n["Collision"].InnerText;
                        }

                        XmlNode nd = n["Location"];
                        LocationData ld = null;
                        if (nd != null)
                        {
                            ld = GetLocationDataFromNode(nd);
                        }

                        // A Collision without a Location throws. A Location without a Collision,
                        // or a Collision other than Box or Sphere, registers nothing for the Area.
                        if (nd == null && collis != null)
                        {
                            throw new Exception("Cannot have a collision with no Location: " + id);
                        }

                        switch (collis)
                        {
                            case "Box":
                                // Scale is reduced tenfold, so a Location scale of (10, 20, 10)
                                // gives a box of (1, 2, 1).
                                this.gameState.EventManager.AddBox(ld.Position, ld.Scale * 0.1f, id, "Simple/BeachStones", active, runOnce);
                                break;
                            case "Sphere":
                                this.gameState.EventManager.AddSphere(ld.Position, ld.Scale * 0.1f, id, "Simple/BeachStones", active, runOnce);
                                break;
                        }
                        break;
                    case "Start":
                        this.gameState.EventManager.AddStartTrigger(id);
                        break;
                    case "Time":
                        // A Time trigger needs a Time child element whose text parses as a float.
                        float time = float.Parse(n["Time"].InnerText);
                        this.gameState.EventManager.AddTimeTrigger(id, time);
                        break;
                }

                XmlNodeList nTriggerEvents = n.SelectNodes("TriggerEvent");
                foreach (XmlNode nTE in nTriggerEvents)
                {
                    string trigEvent_ID = nTE.Attributes["ID"].Value;
                    // Param is optional here and is passed as null when missing.
                    string trigEvent_Param = null;
                    if (nTE.Attributes["Param"] != null)
                    {
                        trigEvent_Param = nTE.Attributes["Param"].Value;
                    }
                    this.gameState.EventManager.AddTriggerEvent(id, trigEvent_ID, trigEvent_Param);
                }
                XmlNodeList nUnTriggerEvents = n.SelectNodes("UntriggerEvent");
                foreach (XmlNode nUTE in nUnTriggerEvents)
                {
                    string trigEvent_ID = nUTE.Attributes["ID"].Value;
                    // Unlike the TriggerEvent children above, an UntriggerEvent's Param is read
                    // without a null check, so it must be present.
                    string trigEvent_Param = nUTE.Attributes["Param"].Value;
                    this.gameState.EventManager.AddUntriggerEvent(id, trigEvent_ID, trigEvent_Param);
                }
            }
        }

        /// <summary>
        /// Each Event becomes an EventInfo with one EventSequence per Sequence child. Each
        /// non-comment child of a sequence becomes one event, in document order.
        /// </summary>
        private void LoadEventList(XmlDocument doc)
        {
            XmlNodeList nEvents = doc.SelectNodes("/Level/EventList/Event");
            foreach (XmlNode nEvent in nEvents)
            {
                string eventID = nEvent.Attributes["ID"].Value;
                var e = new EventInfo(eventID);
                XmlNodeList nSequences = nEvent.SelectNodes("Sequence");
                foreach (XmlNode nSequence in nSequences)
                {
                    var seq = new EventSequence(this.gameState.EventManager);
                    foreach (XmlNode evt in nSequence.ChildNodes)
                    {
                        if (evt.NodeType != XmlNodeType.Comment)
                        {
                            // Built-in event types are tried first. The subclass hook is consulted
                            // only when the name is none of them, so a subclass cannot change how
                            // a built-in type loads.
                            EventBase newEvent = LoadEvent_Internal(evt.Name, evt);
                            if (newEvent == null)
                            {
                                newEvent = LoadEvent(evt.Name, evt);
                            }
                            if (newEvent == null)
                            {
                                // This is caught by Load's general catch, which reports it and
                                // returns false.
                                throw new Exception("Event type unknown: " + evt.Name);
                            }
                            seq.AddEvent(newEvent);
                        }
                    }
                    e.AddSequence(seq);
                }
                this.gameState.EventManager.AddEventInfo(e);
            }
        }

        protected virtual EventBase LoadEvent(string name, XmlNode eventNode)
        {
            return null;
        }

        /// <summary>
        /// Returns null for any name not listed, which tells the caller to try LoadEvent. Each case
        /// reads its attributes without null checks, so a missing attribute throws.
        /// </summary>
        private EventBase LoadEvent_Internal(string name, XmlNode eventNode)
        {
            EventBase e = null;

            switch (eventNode.Name)
            {
                case "TriggerEvent":
                    string trigEvent_ID = eventNode.Attributes["ID"].Value;
                    string trigEvent_Param = eventNode.Attributes["Param"].Value;
                    e = new EventTriggerEvent(trigEvent_ID, trigEvent_Param);
                    break;
                case "PlayAudio":
                    string id = eventNode.Attributes["ID"].Value;
                    e = new EventPlayAudio(gameState, id);
                    break;
                case "Delay":
                    string time = eventNode.Attributes["Time"].Value;
                    e = new EventDelay(float.Parse(time));
                    break;
                case "Return":
                    string val = eventNode.Attributes["Value"].Value;
                    e = new EventReturn(val);
                    break;
                case "LoadLevel":
                    string lvlid = eventNode.Attributes["ID"].Value;
                    e = new EventLoadLevel(gameState, lvlid);
                    break;
            }

            return e;
        }

        /// <summary>
        /// Mirrors LoadEventList: it writes one Event element per registered EventInfo, each with
        /// its sequences in order.
        /// </summary>
        private void SaveEventList(XmlWriter writer)
        {
            writer.WriteStartElement("EventList");

            foreach (EventInfo evt in this.gameState.EventManager.EventInfos.Values)
            {
                writer.WriteStartElement("Event");
                writer.WriteAttributeString("ID", evt.ID);

                foreach (EventSequence seq in evt.eventSequences)
                {
                    writer.WriteStartElement("Sequence");

                    foreach (EventBase e in seq.Events)
                    {
                        // Saving tries the subclass hook first, the reverse of loading, so a
                        // subclass can write a built-in event itself. If neither writes the event,
                        // the exception propagates to Save's catch.
                        if (!SaveEvent(writer, e) && !SaveEvent_Internal(writer, e))
                        {
                            throw new Exception("An event exists which cannot be saved!?");
                        }
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        protected virtual bool SaveEvent(XmlWriter writer, EventBase e)
        {
            return false;
        }

        /// <summary>
        /// Each branch opens an element and writes its attributes, and the shared WriteEndElement
        /// closes it. An unrecognised event returns false before anything is written.
        /// </summary>
        private bool SaveEvent_Internal(XmlWriter writer, EventBase e)
        {
            if (e is EventTriggerEvent)
            {
                writer.WriteStartElement("TriggerEvent");
                writer.WriteAttributeString("ID", ((EventTriggerEvent)e).TriggeredEvent);
                writer.WriteAttributeString("Param", ((EventTriggerEvent)e).Param);
            }
            else if (e is EventPlayAudio)
            {
                writer.WriteStartElement("PlayAudio");
                writer.WriteAttributeString("ID", ((EventPlayAudio)e).AudioID);
            }
            else if (e is EventDelay)
            {
                writer.WriteStartElement("Delay");
                writer.WriteAttributeString("Time", ((EventDelay)e).Time.ToString());
            }
            else if (e is EventReturn)
            {
                writer.WriteStartElement("Return");
                writer.WriteAttributeString("Value", ((EventReturn)e).Value.ToString());
            }
            else if (e is EventLoadLevel)
            {
                writer.WriteStartElement("LoadLevel");
                writer.WriteAttributeString("ID", ((EventLoadLevel)e).LevelID);
            }
            else
            {
                return false;
            }

            writer.WriteEndElement();
            return true;
        }

        /// <summary>
        /// Music entries are loaded with true as the last argument and Sound entries with false.
        /// Both need ID and Filename attributes.
        /// </summary>
        private void LoadAudioFiles(XmlDocument doc)
        {
            XmlNodeList nodes = doc.SelectNodes("/Level/AudioList/Music");
            foreach (XmlNode n in nodes)
            {
                string id = n.Attributes["ID"].Value;
                string filename = n.Attributes["Filename"].Value;
                gameState.Sound.LoadMusic(id, filename, true);
            }

            nodes = doc.SelectNodes("/Level/AudioList/Sound");
            foreach (XmlNode n in nodes)
            {
                string id = n.Attributes["ID"].Value;
                string filename = n.Attributes["Filename"].Value;
                gameState.Sound.LoadSound(id, filename, false);
            }
        }

        /// <summary>
        /// Writes the Music and Sound entries back from the sound system's lists, music first, in
        /// the layout LoadAudioFiles reads.
        /// </summary>
        private void SaveAudioFiles(XmlWriter writer)
        {
            writer.WriteStartElement("AudioList");
            foreach (EngineSound.AudioInfo s in gameState.Sound.MusicFiles)
            {
                writer.WriteStartElement("Music");
                writer.WriteAttributeString("ID", s.ID);
                writer.WriteAttributeString("Filename", s.Filename);
                writer.WriteEndElement();
            }
            foreach (EngineSound.AudioInfo s in gameState.Sound.SoundFiles)
            {
                writer.WriteStartElement("Sound");
                writer.WriteAttributeString("ID", s.ID);
                writer.WriteAttributeString("Filename", s.Filename);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        #endregion

        #region Other

        /// <summary>
        /// node must not be null. Only the Position, Orientation and Scale children that exist are
        /// read. Position and Scale go through GetVector3FromAttributes, and Orientation goes
        /// through GetQuaternionFromAttributes.
        /// </summary>
        protected LocationData GetLocationDataFromNode(XmlNode node)
        {
            var ld = new LocationData();
            XmlNode nNode = node["Position"];
            if (nNode != null)
            {
                ld.Position = GetVector3FromAttributes(nNode);
            }
            nNode = node["Orientation"];
            if (nNode != null)
            {
                ld.Orientation = GetQuaternionFromAttributes(nNode);
            }
            nNode = node["Scale"];
            if (nNode != null)
            {
                ld.Scale = GetVector3FromAttributes(nNode);
            }

            return ld;
        }

        #endregion
    }
}
