// Plain stand-in for the Newton physics library (MogreNewt) so the project's code runs here:
// the lower-case call forms of the older API, each doing what its PascalCase twin does.
using Mogre;

namespace MogreNewt
{
    public partial class World
    {
        public void setWorldSize(Vector3 min, Vector3 max) { SetWorldSize(min, max); }
        public void update(float timestep) { Update(timestep); }
    }

    public partial class Body
    {
        public void setUserData(object data) { UserData = data; }
        public object getUserData() { return UserData; }
        public void setMaterialGroupID(MaterialID id) { MaterialGroupID = id; }
        public void attachToNode(Node node) { AttachToNode(node); }
        public Node getOgreNode() { return OgreNode; }
        public void setMassMatrix(float mass, Vector3 inertia) { SetMassMatrix(mass, inertia); }
        public void setPositionOrientation(Vector3 pos, Quaternion orient) { SetPositionOrientation(pos, orient); }
        public void getPositionOrientation(ref Vector3 pos, ref Quaternion orient) { pos = Position; orient = Orientation; }
        public Vector3 getVelocity() { return Velocity; }
        public void setVelocity(Vector3 vel) { Velocity = vel; }
        public void addImpulse(Vector3 delta, Vector3 worldPos) { AddImpulse(delta, worldPos); }
        public void setAutoFreeze(int onoff) { AutoFreeze = onoff != 0; }
        public void setLinearDamping(float damp) { LinearDamping = damp; }
        public void setAngularDamping(Vector3 damp) { AngularDamping = damp; }
    }

    public partial class MaterialPair
    {
        public void setContactCallback(ContactCallback callback) { SetContactCallback(callback); }
    }

    public abstract partial class ContactCallback
    {
        /// <summary>The older API's contact hook; UserProcess calls it.</summary>
        public virtual int userProcess() { return 1; }
        public float getContactNormalSpeed() { return ContactNormalSpeed; }
        public void getContactPositionAndNormal(ref Vector3 pos, ref Vector3 normal) { pos = ContactPosition; normal = ContactNormal; }
    }

    public partial class Debugger
    {
        public void init(SceneManager sceneManager) { Init(sceneManager); }
        public void showLines(World world) { ShowLines(world); }
        public void hideLines() { HideLines(); }
        public void deInit() { DeInit(); }
    }
}
