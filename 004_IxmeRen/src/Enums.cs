namespace IxmeRen
{
    /// <summary>
    /// The Newton material of an object. Each value names one material group (the
    /// MaterialIDManager keys groups by the value's name) and is also the object's Body.Type, which
    /// the contact callbacks compare. Names that stand for the same material are the same value.
    /// </summary>
    public enum MaterialTypes
    {
        Default = 0,
        Object = 1,
        /// <summary>Characters other than the player (CharacterBase's default).</summary>
        Character = 2,
        CHARACTER = Character,
        /// <summary>Level geometry; callbacks also test its body type as the literal 3.</summary>
        Terrain = 3,
        ENVIRONMENT = Terrain,
        HardMetal = Terrain,
        Player = 4,
        PLAYER = Player,
        /// <summary>The player's lasers.</summary>
        FireNew = 5,
        DamageBoss = FireNew,
        BULLET = FireNew,
        Projectile = FireNew,
        /// <summary>The bosses' lasers.</summary>
        FireEnemy = 6,
        BulletDangerous = FireEnemy,
        Boss = 7,
        Bullet = Boss,
        BOSS = Boss,
        /// <summary>Blocks that act when they touch the player.</summary>
        Basic = 8,
        ENEMY = Basic,
        TurnOnCollide = Basic,
    }

    /// <summary>
    /// The collision shape of an object. BigPlayer, Boss and BossWeapon name the body types of the
    /// player and the bosses, as the contact callbacks compare them.
    /// </summary>
    public enum CollisionTypes
    {
        Box = 100,
        Cuboid,
        Convex,
        Big,
        Cylinder,
        Ellipsoid,
        None,
        Bullet,
        BigPlayer = MaterialTypes.Player,
        Boss = MaterialTypes.Boss,
        BossWeapon = MaterialTypes.Boss,
    }

    /// <summary>What kind of object a CreationObject is (saved with levels).</summary>
    public enum ObjectTypes
    {
        Object,
        NonPlayerCharacter,
        Player,
    }

    /// <summary>How the player's camera follows.</summary>
    public enum CameraTypes
    {
        None,
        ThirdPerson,
        FirstPerson,
        /// <summary>Behind the player on a circle around a centre, looking at the centre.</summary>
        Circle,
    }

    /// <summary>Body types of deformable objects, as the metal contact callback compares them.</summary>
    public enum MaterialType
    {
        Metal = 200,
        DestructibleDynamic,
    }
}
