using System.Reflection;
using Mogre;
using LanvoRio.SmallTactics.GameObject.MovableUnits;
using log4net;
using LogManager = log4net.LogManager;

namespace LanvoRio.SmallTactics.GameObject.Bullets
{
	/// <summary>
	/// Base class for bullets. SceneNode must be assigned before SetupParameters is called, because
	/// it uses that node to place the bullet at its owner.
	/// </summary>
	public abstract class AbstractBullet
	{
		protected static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public abstract void CreateVisualAndSceneNode( SceneNode parentSceneNode, string visualName );
		public abstract void PlaySound();
		public abstract void Update( float delta );
		public abstract void DestroyVisualAndSceneNode();

		/// <summary>
		/// It is only set in SetupParameters; until then it stays at the default vector.
		/// </summary>
		private Mogre.Vector3 m_initialPosition = new Vector3();

		/// <summary>The initial posiion of the visual before add to the parent node.</summary>
		public Vector3 InitialPosition
		{
			get { return this.m_initialPosition; }
		}

		/// <summary>The state whethe this bullet is active.</summary>
		private BulletState m_state;
		public BulletState State
		{
			get { return this.m_state; }
			set { this.m_state = value; }
		}

		/// <summary>The position of bullet.</summary>
		public SceneNode SceneNode
		{
			get;
			set;
		}
		public float TravelRange
		{
			get;
			set;
		}

		//The velocity of a bullet. (speed and direction from origin.)
		public Vector3 Velocity
		{
			get;
			set;
		}

		//the speed of bullet.
		public float Speed
		{
			get;
			set;
		}

		//The point of attack of this bullet.
		public float AttackPoint
		{
			get;
			set;
		}

		//The MovableUnit which owns this bullet.
		private AbstractMovableUnit m_owner;
		public AbstractMovableUnit Owner
		{
			get { return this.m_owner; }
		}

		//The MovableUnit which this bullet targets.
		private AbstractMovableUnit m_target;
		public AbstractMovableUnit Target
		{
			get { return this.m_target; }
		}

		/// <summary>
		/// Both null checks only log an error. The next line still dereferences the null value and
		/// throws.
		/// </summary>
		public virtual void SetupParameters( AbstractMovableUnit owner, AbstractMovableUnit target )
		{
			if( owner.SceneNode == null )
			{
				logger.Error( "owner.SceneNode == null." );
			}
			// The owner's position at the moment of firing is recorded here.
			this.m_initialPosition = owner.SceneNode.Position;
			this.m_owner = owner;
			this.m_target = target;
			this.m_state = BulletState.Active;

			if( SceneNode == null )
			{
				logger.Error( "SceneNode == null." );
			}
			SceneNode.Position = owner.SceneNode.Position;
		}
	}
}
