// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System;
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>
    /// A scene: the node graph under RootSceneNode, registries of cameras, nodes, movable objects
    /// (by type), animations and animation states (duplicates and missing names fail as in Ogre),
    /// and the per-frame updates (scene animations, auto-tracking).
    /// </summary>
    public class SceneManager : Implementation.Wrapper
    {
        public enum PrefabType { PT_PLANE, PT_CUBE, PT_SPHERE }

        public class MovableObjectIterator : Implementation.MapIterator<string, MovableObject>
        {
            internal MovableObjectIterator(IEnumerable<MovableObject> items) : base(Pairs(items, o => o.Name)) { }
        }

        private readonly string mName;
        private readonly string mTypeName;
        private readonly SceneNode mRoot;
        private readonly NameMap<SceneNode> mSceneNodes = new NameMap<SceneNode>();
        private readonly NameMap<Camera> mCameras = new NameMap<Camera>();
        private readonly Dictionary<string, NameMap<MovableObject>> mMovables = new Dictionary<string, NameMap<MovableObject>>();
        private readonly NameMap<Animation> mAnimations = new NameMap<Animation>();
        private readonly AnimationStateSet mAnimationStates = new AnimationStateSet();
        private readonly List<SceneNode> mAutoTrackingNodes = new List<SceneNode>();
        private readonly List<Camera> mAutoTrackingCameras = new List<Camera>();
        private readonly Dictionary<string, IntPtr> mOptions = new Dictionary<string, IntPtr>();
        private uint mLastFrameNumber;

        internal SceneManager(string name, string typeName)
        {
            mName = name;
            mTypeName = typeName;
            mRoot = CreateSceneNode("Ogre/SceneRoot");
            AmbientLight = ColourValue.Black;
            ShadowTechnique = ShadowTechnique.SHADOWTYPE_NONE;
        }

        internal string Name { get { return mName; } }
        public SceneNode RootSceneNode { get { return mRoot; } }

        // ---- scene settings, kept as set ----

        public ColourValue AmbientLight { get; set; }
        public ShadowTechnique ShadowTechnique { get; set; }
        public bool ShowBoundingBoxes { get; set; }
        public bool FindVisibleObjects { get; set; } = true;
        internal bool IsSkyBoxEnabled { get; private set; }
        internal string SkyBoxMaterial { get; private set; }
        internal float SkyBoxDistance { get; private set; }

        public void SetSkyBox(bool enable, string materialName, float distance = 5000f, bool drawFirst = true)
        {
            if (enable && MaterialManager.Singleton.GetByName(materialName) == null)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "Sky box material '" + materialName + "' not found.", "SceneManager::setSkyBox");
            IsSkyBoxEnabled = enable;
            SkyBoxMaterial = materialName;
            SkyBoxDistance = distance;
        }

        /// <summary>An exterior (paging landscape) scene manager loads its terrain from the file (stubs/PLSM2).</summary>
        public void SetWorldGeometry(string filename)
        {
            if (mTypeName == SceneType.ST_EXTERIOR_REAL_FAR.ToString()) mLandscape = new PagingLandscape(filename);
        }

        private PagingLandscape mLandscape;

        /// <summary>Options are kept by key (pointers as given); the landscape takes its own.</summary>
        public unsafe bool SetOption(string strKey, void* pValue)
        {
            // Any key is stored and reported as accepted. Ogre's base SceneManager returns false
            // for a key it does not support.
            if (mLandscape != null && mLandscape.SetOption(strKey, (IntPtr)pValue)) return true;
            mOptions[strKey] = (IntPtr)pValue;
            return true;
        }

        /// <summary>Fills pDestValue for a key the landscape knows; false for any other key.</summary>
        public unsafe bool GetOption(string strKey, void* pDestValue)
        {
            return mLandscape != null && mLandscape.GetOption(strKey, (IntPtr)pDestValue);
        }

        // ---- scene nodes ----

        internal SceneNode CreateSceneNode() { return CreateSceneNode(null); }

        public SceneNode CreateSceneNode(string name)
        {
            SceneNode sn = new SceneNode(this, name);
            return mSceneNodes.Add(sn.Name, sn, "A scene node with the name " + name + " already exists", "SceneManager::createSceneNode");
        }

        public SceneNode GetSceneNode(string name) { return mSceneNodes.Get(name, "SceneNode '" + name + "' not found.", "SceneManager::getSceneNode"); }

        public bool HasSceneNode(string name) { return mSceneNodes.Contains(name); }

        public void DestroySceneNode(SceneNode sn) { DestroySceneNode(sn.Name); }

        /// <summary>Removes the node from the registry and its parent; its objects are detached and its children lose their parent.</summary>
        public void DestroySceneNode(string name)
        {
            SceneNode sn = GetSceneNode(name);
            foreach (SceneNode other in mAutoTrackingNodes.ToArray())
                if (other.AutoTrackTarget == sn) other.SetAutoTracking(false);
            foreach (Camera cam in mAutoTrackingCameras.ToArray())
                if (cam.AutoTrackTarget == sn) cam.SetAutoTracking(false);
            mAutoTrackingNodes.Remove(sn);
            mSceneNodes.Remove(name);
            if (sn.Parent != null) sn.Parent.RemoveChild(sn);
            sn.DetachAllObjects();
            sn.RemoveAllChildren();
        }

        internal void _notifyAutotrackingSceneNode(SceneNode node, bool autoTrack)
        {
            mAutoTrackingNodes.Remove(node);
            if (autoTrack) mAutoTrackingNodes.Add(node);
        }

        internal void _notifyAutotrackingCamera(Camera cam, bool autoTrack)
        {
            mAutoTrackingCameras.Remove(cam);
            if (autoTrack) mAutoTrackingCameras.Add(cam);
        }

        // ---- cameras ----

        public Camera CreateCamera(string name)
        {
            return mCameras.Add(name, new Camera(name, this), "A camera with the name " + name + " already exists", "SceneManager::createCamera");
        }

        public Camera GetCamera(string name) { return mCameras.Get(name, "Cannot find Camera with name " + name, "SceneManager::getCamera"); }

        public void DestroyCamera(Camera cam)
        {
            if (cam == null || !mCameras.Remove(cam.Name)) return;
            mAutoTrackingCameras.Remove(cam);
            cam.DetachFromParent();
        }

        public void DestroyAllCameras()
        {
            foreach (Camera cam in mCameras.Values) DestroyCamera(cam);
        }

        // ---- movable objects, by type ----

        private NameMap<MovableObject> Collection(string typeName)
        {
            NameMap<MovableObject> coll;
            if (!mMovables.TryGetValue(typeName, out coll)) mMovables[typeName] = coll = new NameMap<MovableObject>();
            return coll;
        }

        private void CheckNewMovable(string name, string typeName)
        {
            if (Collection(typeName).Contains(name))
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_DUPLICATE_ITEM,
                    "An object of type '" + typeName + "' with name '" + name + "' already exists.", "SceneManager::createMovableObject");
        }

        private T AddMovable<T>(T obj) where T : MovableObject
        {
            CheckNewMovable(obj.Name, obj.MovableType);
            return (T)Collection(obj.MovableType).Add(obj.Name, obj, null, null);
        }

        internal MovableObject GetMovableObject(string name, string typeName)
        {
            return Collection(typeName).Get(name, "Object named '" + name + "' does not exist.", "SceneManager::getMovableObject");
        }

        /// <summary>Removes the object from its collection and detaches it; a name not in the collection is ignored, as in Ogre.</summary>
        internal void DestroyMovableObject(string name, string typeName)
        {
            NameMap<MovableObject> coll = Collection(typeName);
            MovableObject obj = coll.Find(name);
            if (obj == null) return;
            coll.Remove(name);
            obj.DetachFromParent();
        }

        public void DestroyMovableObject(MovableObject m) { if (m != null) DestroyMovableObject(m.Name, m.MovableType); }

        internal void DestroyAllMovableObjectsByType(string typeName)
        {
            foreach (MovableObject obj in Collection(typeName).Values) DestroyMovableObject(obj);
        }

        public void DestroyAllMovableObjects()
        {
            foreach (string typeName in new List<string>(mMovables.Keys)) DestroyAllMovableObjectsByType(typeName);
        }

        public MovableObjectIterator GetMovableObjectIterator(string typeName) { return new MovableObjectIterator(Collection(typeName).Values); }

        /// <summary>Every movable object of every type (for queries).</summary>
        internal IEnumerable<MovableObject> _allMovableObjects()
        {
            foreach (NameMap<MovableObject> coll in new List<NameMap<MovableObject>>(mMovables.Values))
                foreach (MovableObject obj in coll.Values) yield return obj;
        }

        public Entity CreateEntity(string entityName, string meshName)
        {
            return CreateEntity(entityName, meshName, ResourceGroupManager.AUTODETECT_RESOURCE_GROUP_NAME);
        }

        internal Entity CreateEntity(string entityName, string meshName, string groupName)
        {
            CheckNewMovable(entityName, "Entity");
            if (groupName == ResourceGroupManager.AUTODETECT_RESOURCE_GROUP_NAME)
            {
                MeshPtr loaded = MeshManager.Singleton.GetByName(meshName);
                groupName = loaded != null ? loaded.Group : ResourceGroupManager.Singleton.FindGroupContainingResource(meshName);
            }
            return AddMovable(new Entity(entityName, MeshManager.Singleton.Load(meshName, groupName)));
        }

        public Entity CreateEntity(string entityName, PrefabType ptype)
        {
            string mesh = ptype == PrefabType.PT_PLANE ? "Prefab_Plane" : (ptype == PrefabType.PT_CUBE ? "Prefab_Cube" : "Prefab_Sphere");
            return AddMovable(new Entity(entityName, MeshManager.Singleton.GetPrefab(mesh)));
        }

        public Entity GetEntity(string name) { return (Entity)GetMovableObject(name, "Entity"); }
        public bool HasEntity(string name) { return Collection("Entity").Contains(name); }
        public void DestroyEntity(Entity ent) { DestroyMovableObject(ent); }
        public void DestroyEntity(string name) { DestroyMovableObject(name, "Entity"); }
        public void DestroyAllEntities() { DestroyAllMovableObjectsByType("Entity"); }

        public Light CreateLight(string name) { return AddMovable(new Light(name)); }
        public void DestroyLight(Light light) { DestroyMovableObject(light); }
        public void DestroyLight(string name) { DestroyMovableObject(name, "Light"); }
        public void DestroyAllLights() { DestroyAllMovableObjectsByType("Light"); }

        public ManualObject CreateManualObject(string name) { return AddMovable(new ManualObject(name)); }
        public void DestroyManualObject(ManualObject obj) { DestroyMovableObject(obj); }

        public BillboardSet CreateBillboardSet(string name, uint poolSize = 20) { return AddMovable(new BillboardSet(name, poolSize)); }
        public void DestroyBillboardSet(BillboardSet set) { DestroyMovableObject(set); }
        public void DestroyAllBillboardSets() { DestroyAllMovableObjectsByType("BillboardSet"); }

        public RibbonTrail CreateRibbonTrail(string name) { return AddMovable(new RibbonTrail(name, 20, 1)); }
        public void DestroyRibbonTrail(RibbonTrail obj) { DestroyMovableObject(obj); }

        /// <summary>A particle system made from a template (missing template: an error, as in Ogre).</summary>
        public ParticleSystem CreateParticleSystem(string name, string templateName)
        {
            ParticleSystem template = ParticleSystemManager.Singleton.GetTemplate(templateName);
            if (template == null)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_ITEM_NOT_FOUND, "Cannot find required template '" + templateName + "'", "ParticleSystemManager::createSystem");
            ParticleSystem ps = new ParticleSystem(name, template.ResourceGroupName);
            ps.CopyFrom(template);
            return AddMovable(ps);
        }

        public void DestroyParticleSystem(ParticleSystem ps) { DestroyMovableObject(ps); }
        public void DestroyParticleSystem(string name) { DestroyMovableObject(name, "ParticleSystem"); }

        /// <summary>No static geometry is made here, so there is none to destroy.</summary>
        public void DestroyAllStaticGeometry() { }

        // ---- queries ----

        public RaySceneQuery CreateRayQuery(Ray ray, uint mask = 0xFFFFFFFF) { return new RaySceneQuery(this, ray, mask); }
        public void DestroyQuery(RaySceneQuery query) { if (query != null) query.Dispose(); }

        // ---- animations ----

        public Animation CreateAnimation(string name, float length)
        {
            return mAnimations.Add(name, new Animation(name, length), "An animation with the name " + name + " already exists", "SceneManager::createAnimation");
        }

        internal Animation GetAnimation(string name) { return mAnimations.Get(name, "Cannot find animation with name " + name, "SceneManager::getAnimation"); }

        public void DestroyAnimation(string name)
        {
            mAnimationStates.RemoveAnimationState(name);
            mAnimations.Remove(GetAnimation(name).Name);
        }

        public void DestroyAllAnimations()
        {
            mAnimationStates.RemoveAllAnimationStates();
            mAnimations.Clear();
        }

        public AnimationState CreateAnimationState(string animName)
        {
            Animation anim = GetAnimation(animName);
            return mAnimationStates.CreateAnimationState(animName, 0f, anim.Length);
        }

        public void DestroyAnimationState(string name) { mAnimationStates.RemoveAnimationState(name); }

        // ---- whole scene ----

        /// <summary>Removes every object, node (but the root), animation and state; cameras stay.</summary>
        public void ClearScene()
        {
            DestroyAllStaticGeometry();
            DestroyAllMovableObjects();
            mRoot.RemoveAllChildren();
            mRoot.DetachAllObjects();
            foreach (SceneNode sn in mSceneNodes.Values)
                if (sn != mRoot) DestroySceneNode(sn);
            DestroyAllAnimations();
            mAutoTrackingNodes.Clear();
        }

        /// <summary>
        /// What a render of the scene for a camera does before drawing, once per frame: scene
        /// animations are applied (animated nodes reset to their initial state first) and
        /// auto-tracking nodes and cameras turn to their targets.
        /// </summary>
        internal void _renderScene(Camera camera, Viewport vp)
        {
            uint frame = Root.Singleton != null ? Root.Singleton.NextFrameNumber : mLastFrameNumber + 1;
            if (mLandscape != null) mLandscape.Update(camera, frame);
            // A second render in the same frame returns here, so auto-tracking also runs at most
            // once per frame. Ogre skips only the scene animations on a repeat render and still
            // turns tracked nodes and the camera each time.
            if (frame == mLastFrameNumber) return;
            mLastFrameNumber = frame;
            _applySceneAnimations();
            foreach (MovableObject e in Collection("Entity").Values) ((Entity)e)._updateAnimation();
            foreach (SceneNode sn in mAutoTrackingNodes.ToArray()) sn._autoTrack();
            foreach (Camera cam in mAutoTrackingCameras.ToArray()) cam._autoTrack();
        }

        internal void _applySceneAnimations()
        {
            List<AnimationState> enabled = mAnimationStates.EnabledStates;
            foreach (AnimationState state in enabled)
                foreach (Node n in GetAnimation(state.AnimationName).AnimatedNodes) n.ResetToInitialState();
            foreach (AnimationState state in enabled)
                GetAnimation(state.AnimationName).Apply(state.TimePosition, state.Weight);
        }

        public override void Dispose()
        {
            if (IsDisposed) return;
            ClearScene();
            DestroyAllCameras();
            base.Dispose();
        }
    }
}
