using System;
using Mogre;
using MogreNewt;

namespace IxmeRen
{
    /// <summary>
    /// A game object: a scene node with its entity, and a Newton body that moves the node. The
    /// body's UserData is the object and its Type the object's MaterialTypes value; its material
    /// group is the one of that value.
    /// </summary>
    public class CreationObject
    {
        protected EngineGameState gameState;

        private string id;
        private string filename;
        private string material;
        private MaterialTypes materialType;
        private CollisionTypes collisionType;
        private ObjectTypes type = ObjectTypes.Object;
        private Vector3 scale;
        private SceneNode node;
        private Entity entity;
        private Body body;
        private DestructibleMaterial destructibleMaterial;
        private Entity entityDeformed;
        private bool disposed;
        private bool gravityEnabled;

        /// <summary>
        /// Pull on objects with gravity, in the game's units per second squared (the player is 20
        /// units tall, a thrown rock is up for about 2.5 s).
        /// </summary>
        public const float Gravity = 150;

        public CreationObject(EngineGameState gameState, string id, string mesh, string material,
            Vector3 position, Quaternion orientation, Vector3 scale, float mass)
            : this(gameState, id, mesh, material, position, orientation, scale, mass,
            MaterialTypes.Object, CollisionTypes.Box)
        {
        }

        /// <summary>
        /// Creates the node (and the entity when a mesh is given) and a body of the given shape.
        /// A mass of 0 makes a static body; a negative mass is taken from the size (one per cubic
        /// unit). A null id is made unique from the game state's counter.
        /// </summary>
        public CreationObject(EngineGameState gameState, string id, string mesh, string material,
            Vector3 position, Quaternion orientation, Vector3 scale, float mass,
            MaterialTypes materialType, CollisionTypes collisionType)
        {
            this.gameState = gameState;
            this.id = id ?? "Object_" + gameState.Counter;
            this.filename = mesh;
            this.material = material;
            this.materialType = materialType;
            this.collisionType = collisionType;
            this.scale = scale;

            SceneManager sceneMgr = gameState.SceneMgr;
            node = sceneMgr.RootSceneNode.CreateChildSceneNode(this.id);
            node.SetScale(scale);
            if (mesh != null)
            {
                entity = sceneMgr.CreateEntity(this.id, mesh);
                if (material != null)
                    entity.SetMaterialName(material);
                entity.UserObject = this;
                node.AttachObject(entity);
            }

            Vector3 size = Size;
            Collision collision = CreateCollision(size);
            body = new Body(gameState.World, collision, (int)materialType);
            collision.Dispose();

            if (mass < 0)
                mass = size.x * size.y * size.z;
            body.SetMassMatrix(mass, mass > 0 ? MomentOfInertia.CalcBoxSolid(mass, size) : Vector3.ZERO);
            // The object pulls its body down itself, in the game's units.
            body.IsGravityEnabled = false;
            gravityEnabled = mass > 0;
            body.ForceCallback += Body_Gravity;
            body.UserData = this;
            body.MaterialGroupID = gameState.MaterialIDManager.GetMaterialID(materialType);
            body.AttachToNode(node);
            body.SetPositionOrientation(position, orientation);
        }

        private Collision CreateCollision(Vector3 size)
        {
            World world = gameState.World;
            switch (collisionType)
            {
                case CollisionTypes.Convex:
                    if (entity != null)
                        return new MogreNewt.CollisionPrimitives.ConvexHull(world, node, 0.01f);
                    break;
                case CollisionTypes.Cylinder:
                    // Newton's cylinder lies along x; turned about z it stands upright.
                    return new MogreNewt.CollisionPrimitives.Cylinder(world, System.Math.Max(size.x, size.z) / 2, size.y,
                        new Quaternion(new Degree(90), Vector3.UNIT_Z), Vector3.ZERO);
                case CollisionTypes.Ellipsoid:
                    return new MogreNewt.CollisionPrimitives.Ellipsoid(world, size / 2);
            }
            return new MogreNewt.CollisionPrimitives.Box(world, size);
        }

        private void Body_Gravity(Body body)
        {
            if (gravityEnabled)
                body.AddForce(new Vector3(0, -Gravity * body.Mass, 0));
        }

        #region Properties

        public string ID { get { return id; } }
        public Body Body { get { return body; } }
        public SceneNode Node { get { return node; } }
        public Entity Entity { get { return entity; } }
        public World World { get { return gameState.World; } }
        public string Filename { get { return filename; } }
        public string Material { get { return material; } }
        public MaterialTypes MaterialType { get { return materialType; } }
        public ObjectTypes Type { get { return type; } set { type = value; } }
        public Vector3 Scale { get { return scale; } }

        /// <summary>Gives the entity another material, kept as the object's material.</summary>
        public string MaterialName
        {
            set
            {
                material = value;
                if (entity != null)
                    entity.SetMaterialName(value);
            }
        }

        /// <summary>World size: the mesh bounds times the scale, or the scale itself without a mesh.</summary>
        public Vector3 Size
        {
            get { return entity != null ? entity.BoundingBox.Size * scale : scale; }
        }

        public Vector3 Position
        {
            get { return body.Position; }
            set { body.SetPositionOrientation(value, body.Orientation); }
        }

        public Quaternion Orientation
        {
            get { return body.Orientation; }
            set { body.SetPositionOrientation(body.Position, value); }
        }

        /// <summary>The centre of the collision shape.</summary>
        public Vector3 PositionBiased { get { return body.Position; } }

        public Vector3 Direction { get { return body.Orientation * Vector3.UNIT_Z; } }
        public Vector3 Up { get { return body.Orientation * Vector3.UNIT_Y; } }

        public bool IsGravityEnabled
        {
            get { return gravityEnabled; }
            set { gravityEnabled = value; }
        }

        public DestructibleMaterial DestructibleMaterial
        {
            get { return destructibleMaterial; }
            set { destructibleMaterial = value; }
        }

        public Entity EntityDeformed
        {
            get { return entityDeformed; }
            set { entityDeformed = value; }
        }

        internal EngineGameState GameState { get { return gameState; } }

        #endregion

        /// <summary>Removes the body, the entity and the node; later calls do nothing.</summary>
        public virtual void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            body.Dispose();
            SceneManager sceneMgr = gameState.SceneMgr;
            node.DetachAllObjects();
            if (entity != null)
                sceneMgr.DestroyEntity(entity);
            if (entityDeformed != null)
                sceneMgr.DestroyEntity(entityDeformed);
            sceneMgr.DestroySceneNode(node.Name);
        }

        /// <summary>Takes the object out of the game (as when its body leaves the world).</summary>
        public void Destroy()
        {
            Dispose();
        }

        public override string ToString()
        {
            return id;
        }
    }
}
