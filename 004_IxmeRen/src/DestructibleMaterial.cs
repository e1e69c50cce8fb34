using Mogre;

namespace IxmeRen
{
    /// <summary>
    /// Base of the materials that change an object's mesh when it is hit (glass, metal, wood).
    /// </summary>
    public class DestructibleMaterial
    {
        protected EngineGameState gameState;

        public DestructibleMaterial(EngineGameState gameState)
        {
            this.gameState = gameState;
        }
    }

    /// <summary>
    /// Wood breaks: a hit object is replaced by two halves, split across its longest side, that
    /// fly apart with the hitter's impulse.
    /// </summary>
    public class MaterialWood : DestructibleMaterial
    {
        public MaterialWood(EngineGameState gameState)
            : base(gameState)
        {
        }

        public void CreateNewMeshes(CreationObject obj, Vector3 impulse, Vector3 contactPosition,
            Vector3 position, Quaternion orientation, Vector3 scale, Vector3 hitterPosition)
        {
            Vector3 size = obj.Size;
            Vector3 axis = size.x >= size.y && size.x >= size.z ? Vector3.UNIT_X : size.y >= size.z ? Vector3.UNIT_Y : Vector3.UNIT_Z;
            Vector3 halfScale = scale - scale * axis * 0.5f;
            Vector3 offset = orientation * (size * axis * 0.25f);
            Vector3 away = (position - hitterPosition).NormalisedCopy;
            obj.Destroy();
            for (int side = -1; side <= 1; side += 2)
            {
                CreationObject half = new CreationObject(gameState, null, obj.Filename, obj.Material,
                    position + offset * side, orientation, halfScale, -1, obj.MaterialType, CollisionTypes.Box);
                half.Body.Velocity = impulse + (away + offset.NormalisedCopy * side) * impulse.Length;
            }
        }
    }
}
