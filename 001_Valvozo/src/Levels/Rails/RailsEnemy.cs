/*
 * A breakable physics block used as an enemy on the rails level. Each block takes one of five
 * shared tinted materials, and a projectile hit splits it into up to four smaller blocks around
 * the contact point. Pieces too small to keep become coloured particle explosions. The colour list
 * and cloned materials are static, built by the first block made with the colour-rotating
 * constructor. The second constructor is used for fragments so they keep their parent's colour. A
 * hit or explosion detaches the force callback and clears Active, and HitPlayer reports player
 * contact to the level.
 */
using System.Collections.Generic;

using Mogre;
using Math = System.Math;

using MogreNewt;

using IxmeRen;

namespace Valvozo.Levels.Rails
{
    public partial class RailsEnemy : CreationObject
    {
        private static MaterialPtr materialBlockBase;
        private MaterialPtr materialBlock;
        /// <summary>
        /// Shared by all blocks; it stays null until the first block built with the colour-rotating
        /// constructor fills it.
        /// </summary>
        private static List<ColourValue> colors = null;
        private Mogre.ColourValue color;
        private int colorNum;
        private static int nextColor = 0;
        /// <summary>
        /// Makes each particle system and node name unique across all blocks, because names are
        /// built from the block ID plus this count.
        /// </summary>
        private static int explosionNum = 0;
        private LevelRails level;
        private bool touchedPlayer = false;
        private bool active = true;
        private float moveTimer = moveTime;
        private const float moveTime = 1.5f;
        private bool upDown = false;
        private int direction = 1;
        private float amtImpulse = 20;

        public bool Active { get { return active; } set { active = value; } }

        public RailsEnemy(GameStateValvozo gameState, LevelRails level, Vector3 pos, Vector3 scale, bool upDown)
            : base(gameState, null, "box.mesh", "RailsBlock", pos, Quaternion.IDENTITY, scale, scale.Length * 100000.0f, MaterialTypes.Basic, CollisionTypes.Big)
        {
            this.level = level;
            if (colors == null)
            {
                colors = new List<ColourValue>();
                colors.Add(new ColourValue(.72f, .05f, .37f));
                colors.Add(new ColourValue(.11f, .84f, .51f));
                colors.Add(new ColourValue(.89f, .92f, .11f));
                colors.Add(new ColourValue(.94f, .52f, .03f));
                colors.Add(new ColourValue(.64f, .64f, .89f));
                if (materialBlockBase == null)
                {
                    materialBlockBase = (MaterialPtr)MaterialManager.Singleton.GetByName("RailsBlock");
                }
                // Each colour gets a clone named RailsBlock_Color_ plus its index, with the first
                // texture unit modulated by that colour. The loop stops at the first name that
                // already exists.
                for (int c = 0; c < colors.Count; c++)
                {
                    if (MaterialManager.Singleton.ResourceExists("RailsBlock_Color_" + c))
                        break;
                    ColourValue color = colors[c];
                    Mogre.MaterialPtr mat = materialBlockBase.Clone("RailsBlock_Color_" + c);
                    Mogre.TextureUnitState tex = mat.GetTechnique(0).GetPass(0).GetTextureUnitState(0);
                    tex.SetColourOperationEx(LayerBlendOperationEx.LBX_MODULATE, LayerBlendSource.LBS_MANUAL, LayerBlendSource.LBS_TEXTURE, color);
                }
            }

            Body.ForceCallback += new ForceCallbackHandler(Body_ForceCallback);
            Body.ContinuousCollisionMode = 1;
            Body.MaterialGroupID = gameState.MaterialIDManager.GetMaterialID(MaterialTypes.Basic);
            // Colours are handed out in rotation, so the sixth block built this way takes colour 0
            // again.
            colorNum = nextColor;
            nextColor++;
            if (nextColor >= colors.Count)
                nextColor = 0;
            color = colors[colorNum];
            materialBlock = (MaterialPtr)MaterialManager.Singleton.GetByName("RailsBlock_Color_" + colorNum);

            Entity.SetMaterialName(materialBlock.Name);
            MaterialName = materialBlock.Name;
            this.upDown = upDown;
        }

        public RailsEnemy(GameStateValvozo gameState, LevelRails level, Vector3 pos, Vector3 scale, int colorNum, bool upDown)
            : base(gameState, null, "box.mesh", "RailsBlock", pos, Quaternion.IDENTITY, scale, scale.Length * 100000.0f, MaterialTypes.Basic, CollisionTypes.Big)
        {
            this.level = level;
            Body.ForceCallback += new ForceCallbackHandler(Body_ForceCallback);
            Body.ContinuousCollisionMode = 1;
            Body.MaterialGroupID = gameState.MaterialIDManager.GetMaterialID(MaterialTypes.Basic);
            this.colorNum = colorNum;
            // colorNum indexes the shared list directly. This constructor therefore needs colors
            // to have been filled by an earlier block, and colorNum to lie in 0 to 4.
            color = colors[colorNum];
            materialBlock = (MaterialPtr)MaterialManager.Singleton.GetByName("RailsBlock_Color_" + colorNum);

            Entity.SetMaterialName(materialBlock.Name);
            MaterialName = materialBlock.Name;
            this.upDown = upDown;
        }

        public void ProjectileHit(Vector3 contactPosition)
        {
            // leftWidth is the distance from the contact to the block's +x edge and rightWidth the
            // distance to its -x edge; topHeight and botHeight do the same for +y and -y. For a
            // block centred at x = 0 with Size.x 20 and a hit at x = 4, leftWidth = 6 and
            // rightWidth = 14.
            float leftWidth = Size.x / 2 - (contactPosition.x - Position.x);
            float rightWidth = contactPosition.x - (Position.x - Size.x / 2);
            float topHeight = Size.y / 2 + Position.y - contactPosition.y;
            float botHeight = contactPosition.y - (Position.y - Size.y / 2);

            // Each piece's scale is its share of the size times the current scale. With Scale.x
            // 40, widths 6 and 14 give scales 12 and 28.
            Vector3 topLeftScale = new Vector3(leftWidth / Size.x * Scale.x, topHeight / Size.y * Scale.y, Scale.z);
            Vector3 botLeftScale = new Vector3(leftWidth / Size.x * Scale.x, botHeight / Size.y * Scale.y, Scale.z);
            Vector3 topRightScale = new Vector3(rightWidth / Size.x * Scale.x, topHeight / Size.y * Scale.y, Scale.z);
            Vector3 botRightScale = new Vector3(rightWidth / Size.x * Scale.x, botHeight / Size.y * Scale.y, Scale.z);

            // These are the centres of the pieces on each side of the contact; in the example, x1
            // = 4 + 3 = 7 and x2 = 4 - 7 = -3.
            float x1 = contactPosition.x + leftWidth / 2;
            float x2 = contactPosition.x - rightWidth / 2;
            float y1 = contactPosition.y + topHeight / 2;
            float y2 = contactPosition.y - botHeight / 2;

            if (leftWidth < 0 || rightWidth < 0 || botHeight < 0 || topHeight < 0)
            {
                // Very edge case, but good to have?
                Explode(new Vector3(x1, y1, Position.z), topLeftScale.Length);
                // A negative span means the contact lies outside the block, so all four pieces
                // explode instead of spawning.
                Explode(new Vector3(x1, y2, Position.z), botLeftScale.Length);
                Explode(new Vector3(x2, y1, Position.z), topRightScale.Length);
                Explode(new Vector3(x2, y2, Position.z), botRightScale.Length);
            }
            else
            {
                // A piece survives as a new block only when both its x and y scale exceed 7. It
                // keeps the colour and upDown setting, is pushed away from the old centre by 20
                // times the offset, and is registered with the level.
                if (topLeftScale.x > 7 && topLeftScale.y > 7)
                {
                    RailsEnemy RE = new RailsEnemy((GameStateValvozo)gameState, level, new Vector3(x1, y1, Position.z), topLeftScale, colorNum, upDown);
                    RE.Body.AddImpulse((RE.Position - Position) * amtImpulse, Position);
                    level.AddEnemy(RE);
                }
                else
                    Explode(new Vector3(x1, y1, Position.z), topLeftScale.Length);
                if (botLeftScale.x > 7 && botLeftScale.y > 7)
                {
                    RailsEnemy RE = new RailsEnemy((GameStateValvozo)gameState, level, new Vector3(x1, y2, Position.z), botLeftScale, colorNum, upDown);
                    RE.Body.AddImpulse((RE.Position - Position) * amtImpulse, Position);
                    level.AddEnemy(RE);
                }
                else
                    Explode(new Vector3(x1, y2, Position.z), botLeftScale.Length);
                if (topRightScale.x > 7 && topRightScale.y > 7)
                {
                    RailsEnemy RE = new RailsEnemy((GameStateValvozo)gameState, level, new Vector3(x2, y1, Position.z), topRightScale, colorNum, upDown);
                    RE.Body.AddImpulse((RE.Position - Position) * amtImpulse, Position);
                    level.AddEnemy(RE);
                }
                else
                    Explode(new Vector3(x2, y1, Position.z), topRightScale.Length);
                if (botRightScale.x > 7 && botRightScale.y > 7)
                {
                    RailsEnemy RE = new RailsEnemy((GameStateValvozo)gameState, level, new Vector3(x2, y2, Position.z), botRightScale, colorNum, upDown);
                    RE.Body.AddImpulse((RE.Position - Position) * amtImpulse, Position);
                    level.AddEnemy(RE);
                }
                else
                    Explode(new Vector3(x2, y2, Position.z), botRightScale.Length);
            }
            // Removing a freshly created handler works because delegates compare equal by target
            // and method, so this detaches the one added in the constructor.
            Body.ForceCallback -= new ForceCallbackHandler(Body_ForceCallback);
            active = false;
        }

        public void Explode()
        {
            Explode(Position, Scale.Length);
            Body.ForceCallback -= new ForceCallbackHandler(Body_ForceCallback);
            active = false;
        }

        private void Explode(Vector3 position, float scale)
        {

            // speedScale is the piece scale over 20, capped at 5. A scale of 40 gives 2, for a
            // particle velocity of 200 and an emission rate of 1500.
            float speedScale = Math.Min(scale / 20, 5);
            CEDebug.WriteLine("Explode!! " + scale);
            ParticleSystem particleSystem =
                gameState.SceneMgr.CreateParticleSystem(ID + "_particle_" + explosionNum, "ExplosionRails");
            (particleSystem.GetEmitter(0) as ParticleEmitter).SetParticleVelocity(100 * speedScale, 100 * speedScale);
            (particleSystem.GetEmitter(0) as ParticleEmitter).EmissionRate = 750 * speedScale;
            SceneNode particleNode = gameState.SceneMgr.RootSceneNode.CreateChildSceneNode(ID + "_particle_Node_" + explosionNum);
            particleNode.AttachObject(particleSystem);
            particleNode.Position = position;
            float diminish = .25f;
            particleSystem.GetEmitter(0).Colour = color;
            // The affector gets each colour channel times -0.25, and 1 / diminish = 4 goes to the
            // level with the node and system.
            particleSystem.GetAffector(0).SetParameter("red", (-color.r * diminish).ToString());
            particleSystem.GetAffector(0).SetParameter("green", (-color.g * diminish).ToString());
            particleSystem.GetAffector(0).SetParameter("blue", (-color.b * diminish).ToString());
            level.AddParticle(particleNode, particleSystem, 1 / diminish);

            explosionNum++;
        }

        internal void HitPlayer()
        {
            // BlockTouchedPlayer is reported only on this block's first contact, while
            // BlockTouchingPlayer is reported on every call.
            if (!touchedPlayer)
                level.BlockTouchedPlayer(this);
            touchedPlayer = true;
            level.BlockTouchingPlayer();
        }
    }
}
