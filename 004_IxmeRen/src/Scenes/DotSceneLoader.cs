/*
 * Parses a dotScene XML file from a resource group into Ogre scene nodes, entities and lights, and
 * builds Newton collision bodies for the top-level nodes. ParseDotScene walks the direct children
 * of the nodes element: node elements are parsed recursively by ParseNode and the returned
 * top-level node goes to LoadCollision, while light elements go to ParseLight. LoadCollision lets
 * the CollisionLoading handler supply or refuse a body before building a static tree collision,
 * and keeps the bodies it builds so Dispose can free them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Mogre;
using MogreNewt;

namespace IxmeRen.Scenes
{
    /// <summary>
    /// Reads a dotScene file (nodes with position, rotation, scale and entities, and lights) into
    /// scene nodes under a parent, and gives each top-level node a static body of the given
    /// material built from its meshes.
    /// </summary>
    public class DotSceneLoader
    {
        /// <summary>
        /// shouldLoadCollisions is passed by reference and starts true; a handler that sets it
        /// false and returns null leaves the node without a body.
        /// </summary>
        public delegate Body CollisionLoadingHandler(string name, SceneNode node, Entity entity, ref bool shouldLoadCollisions);
        /// <summary>
        /// Raised once a node has a body, whether the handler supplied it or the loader built it.
        /// </summary>
        public delegate void CollisionLoadedHandler(string name, Entity entity, Body body);

        /// <summary>Raised before a node's body is made; a handler may return its own body, or turn the body off.</summary>
        public event CollisionLoadingHandler CollisionLoading;
        public event CollisionLoadedHandler CollisionLoaded;

        private EngineGameState gameState;
        private World world;
        private MaterialID materialID;
        private bool loadLights;
        private bool castShadows;
        /// <summary>
        /// Only bodies built by the loader are listed here; a body returned by a CollisionLoading
        /// handler is not, so Dispose leaves it alone.
        /// </summary>
        private List<Body> bodies = new List<Body>();

        /// <summary>
        /// Loads lights and lets entities cast shadows.
        /// </summary>
        public DotSceneLoader(EngineGameState gameState, World world, MaterialID materialID)
            : this(gameState, world, materialID, true, true)
        {
        }

        /// <param name="loadLights">Whether the scene's lights are created.</param>
        /// <param name="castShadows">Whether the scene's entities cast shadows.</param>
        public DotSceneLoader(EngineGameState gameState, World world, MaterialID materialID, bool loadLights, bool castShadows)
        {
            this.gameState = gameState;
            this.world = world;
            this.materialID = materialID;
            this.loadLights = loadLights;
            this.castShadows = castShadows;
        }

        public void ParseDotScene(string sceneName, string groupName, SceneManager sceneMgr)
        {
            ParseDotScene(sceneName, groupName, sceneMgr, sceneMgr.RootSceneNode);
        }

        public void ParseDotScene(string sceneName, string groupName, SceneManager sceneMgr, SceneNode parent)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external references in the document such as DTDs are not fetched.
            doc.XmlResolver = null;
            doc.Load(Functions.GetResourcePath(groupName, sceneName));
            // A file with no nodes element under its root yields nothing, not even lights, since
            // lights are read only from the children of nodes.
            XmlElement nodes = doc.DocumentElement["nodes"];
            if (nodes == null)
                return;
            foreach (XmlNode n in nodes.ChildNodes)
            {
                XmlElement e = n as XmlElement;
                // Comments, text and whitespace are skipped, and elements other than node and
                // light are ignored.
                if (e == null)
                    continue;
                if (e.Name == "node")
                    LoadCollision(ParseNode(e, sceneMgr, parent));
                else if (e.Name == "light")
                    ParseLight(e, sceneMgr, parent);
            }
        }

        private SceneNode ParseNode(XmlElement e, SceneManager sceneMgr, SceneNode parent)
        {
            string name = e.GetAttribute("name");
            // A missing or empty name attribute gives a node with a name Ogre makes up.
            SceneNode node = name.Length > 0 ? parent.CreateChildSceneNode(name) : parent.CreateChildSceneNode();
            foreach (XmlNode n in e.ChildNodes)
            {
                XmlElement child = n as XmlElement;
                if (child == null)
                    continue;
                switch (child.Name)
                {
                    case "position":
                        node.Position = ReadVector(child);
                        break;
                    case "rotation":
                        // Ogre's Quaternion takes w first; missing components give the identity
                        // rotation (w 1, x, y and z 0).
                        node.Orientation = new Quaternion(Read(child, "qw", 1), Read(child, "qx", 0), Read(child, "qy", 0), Read(child, "qz", 0));
                        break;
                    case "scale":
                        // Missing scale attributes read as 0, so a scale element with only x="2"
                        // gives (2, 0, 0) and flattens the node on y and z.
                        node.SetScale(ReadVector(child));
                        break;
                    case "entity":
                        Entity entity = sceneMgr.CreateEntity(child.GetAttribute("name"), child.GetAttribute("meshFile"));
                        // SetMaterialName replaces the mesh's own materials on every subentity.
                        if (child.HasAttribute("materialName"))
                            entity.SetMaterialName(child.GetAttribute("materialName"));
                        entity.CastShadows = castShadows;
                        node.AttachObject(entity);
                        break;
                    case "light":
                        // A light nested in a node is attached to that node, so its position is
                        // relative to the node.
                        ParseLight(child, sceneMgr, node);
                        break;
                    case "node":
                        // The returned child node is dropped, so nested nodes never reach
                        // LoadCollision and get no body of their own.
                        ParseNode(child, sceneMgr, node);
                        break;
                }
            }
            return node;
        }

        private void ParseLight(XmlElement e, SceneManager sceneMgr, SceneNode parent)
        {
            // When lights are off, light elements at every depth are skipped.
            if (!loadLights)
                return;
            Light light = sceneMgr.CreateLight(e.GetAttribute("name"));
            // Any other type, or no type attribute at all, gives a point light.
            light.Type = e.GetAttribute("type") == "directional" ? Light.LightTypes.LT_DIRECTIONAL
                : e.GetAttribute("type") == "spot" ? Light.LightTypes.LT_SPOTLIGHT : Light.LightTypes.LT_POINT;
            XmlElement position = e["position"], colour = e["colourDiffuse"];
            if (position != null)
                light.Position = ReadVector(position);
            if (colour != null)
                light.DiffuseColour = new ColourValue(Read(colour, "r", 1), Read(colour, "g", 1), Read(colour, "b", 1));
            parent.AttachObject(light);
        }

        /// <summary>A static body of the node's meshes (with its children), unless a handler gives or refuses one.</summary>
        private void LoadCollision(SceneNode node)
        {
            // The handlers get the first attached object only if it is an Entity; otherwise they
            // get null.
            Entity entity = node.NumAttachedObjects() > 0 ? node.GetAttachedObject(0) as Entity : null;
            bool shouldLoadCollisions = true;
            Body body = null;
            if (CollisionLoading != null)
                body = CollisionLoading(node.Name, node, entity, ref shouldLoadCollisions);
            if (body == null && shouldLoadCollisions)
            {
                MogreNewt.CollisionPrimitives.TreeCollisionSceneParser collision = new MogreNewt.CollisionPrimitives.TreeCollisionSceneParser(world);
                collision.parseScene(node);
                // The body's type is the Terrain value (3), which the contact callbacks compare,
                // while its material group comes from materialID below.
                body = new Body(world, collision, (int)MaterialTypes.Terrain);
                collision.Dispose();
                // Zero mass makes the body static.
                body.SetMassMatrix(0, Vector3.ZERO);
                // World values are used because the node may sit under a parent that is itself
                // placed and rotated.
                body.SetPositionOrientation(node.WorldPosition, node.WorldOrientation);
                body.MaterialGroupID = materialID;
                bodies.Add(body);
            }
            if (body != null && CollisionLoaded != null)
                CollisionLoaded(node.Name, entity, body);
        }

        private static Vector3 ReadVector(XmlElement e)
        {
            // Missing x, y or z attributes read as 0.
            return new Vector3(Read(e, "x", 0), Read(e, "y", 0), Read(e, "z", 0));
        }

        private static float Read(XmlElement e, string name, float defaultValue)
        {
            // The invariant culture makes "1.5" parse the same on every machine; a malformed value
            // makes float.Parse throw.
            return e.HasAttribute(name) ? float.Parse(e.GetAttribute(name), CultureInfo.InvariantCulture) : defaultValue;
        }

        /// <summary>Removes the bodies made; the nodes and entities stay with the scene.</summary>
        public void Dispose()
        {
            foreach (Body body in bodies)
                body.Dispose();
            // Clearing the list means a second Dispose call frees nothing.
            bodies.Clear();
        }
    }
}
