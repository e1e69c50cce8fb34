/*
 * Base for units that walk a tile path and shoot enemies. The usual order is: a subclass's
 * CreateVisual builds the entity, CreateSceneNode attaches it, SetupParameters makes the unit
 * Active and sets its stats, and Update then runs each frame through moving, orientation and
 * attacking in that order. TracePath hands over a route and an optional destination target. Damage
 * removes the unit through MovableUnitManager once hit points reach zero. The moving state,
 * AttackTarget and the fire timer are shared by these steps, so the attacking step can pause or
 * stop movement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mogre;
using LanvoRio.SmallTactics.GameObject.Explosions;
using LanvoRio.SmallTactics.GameObject.Bullets;

namespace LanvoRio.SmallTactics.GameObject.MovableUnits
{
	/// <summary>
	/// 可動ユニットの基本クラス。
	/// </summary>
	public abstract class AbstractMovableUnit
	{
		#region Logger
		private static readonly log4net.ILog logger = log4net.LogManager.GetLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );
		#endregion

		#region Ctor
		protected AbstractMovableUnit()
		{
		}
		#endregion

		#region Field
		/// <summary>
		/// Starts as Terminated, so Update does nothing and highlighting applies no material until
		/// SetupParameters sets Active.
		/// </summary>
		private MovableUnitState m_state = MovableUnitState.Terminated;
		private float m_hitPoint = 100;
		private float m_maxHitPoint = 100f;
		public List<MapChip> m_movingPath;
		/// <summary>
		/// Index into the path of the tile the unit is currently heading for.
		/// </summary>
		private int m_currentTargetMapChipIndex;
		private float m_shootRange = 2f;
		private float m_attackInterval = 1.0f;
		private Type m_bulletType;
		/// <summary>
		/// Seconds until the next shot; a shot fires when this is zero or below.
		/// </summary>
		private float m_attackTimer;
		/// <summary>
		/// UpdateMoving advances the node only in Moving; Paused waits for the target to clear, and
		/// Standby does nothing.
		/// </summary>
		private MovableUnitMovingState m_movingState;
		private float m_explosionRadius = 0.5f;
		private float m_explosionEffectDuration = 0.5f;
		/// <summary>
		/// The target given to TracePath; once it is within range it becomes AttackTarget and the
		/// walk stops.
		/// </summary>
		private AbstractMovableUnit m_destinationAttackTarget;
		#endregion

		#region Abstract, Virtual Method
		public abstract MovableObject CreateVisual( SceneManager sceneManager, string visualUID,	 MovableUnitSide side );
		#endregion

		#region Property
		/// <summary>
		/// このユニットの状態を取得または設定します。
		/// </summary>
		public MovableUnitState State
		{
			get
			{
				return m_state;
			}
			set
			{
				m_state = value;
			}
		}
		
		/// <summary>
		/// 行動パターンを取得または設定します。
		/// </summary>
		public MovableUnitActionPattern ActionPattern { get; set; }

		/// <summary>
		/// マップチップのオフセット座標から生成されるシーンノードを取得または設定します。
		/// </summary>
		public SceneNode SceneNode { get; set; }

		/// <summary>
		/// 速度を取得または設定します。
		/// </summary>
		public Vector3 Velocity { get; set; }
		
		/// <summary>
		/// スピードを取得または設定します。
		/// </summary>
		public float Speed { get; set; }

		/// <summary>
		/// ポジションからマップチップ座標へのオフセットを取得または設定します。
		/// </summary>
		public Vector3 OffsetPositionToMapCoord { get; set; }

		/// <summary>
		/// ヒットポイントを取得または設定します。
		/// </summary>
		public float HitPoint
		{
			get{ return m_hitPoint; }
			set{ m_hitPoint = value; }
		}

		/// <summary>
		/// 最大ヒットポイントを取得または設定します。
		/// </summary>
		public float MaxHitPoint
		{
			get{ return m_maxHitPoint; }
			set{ m_maxHitPoint = value; }
		}

		/// <summary>
		/// 収穫可能な資源量を取得または設定します。
		/// </summary>
		public float CollectableResources { get; set; }

		/// <summary>
		/// 移動経路を取得します。
		/// </summary>
		public List<MapChip> MovingPath
		{
			get{ return m_movingPath; }
		}

		/// <summary>
		/// いま向かっているマップチップのインデックスを取得または設定します。
		/// </summary>
		public int CurrentTargetMapChipIndex
		{
			get{ return m_currentTargetMapChipIndex; }
			set{ m_currentTargetMapChipIndex = value; }
		}

		/// <summary>
		/// 射程距離を取得または設定します。
		/// </summary>
		public float ShootRange
		{
			get{ return m_shootRange; }
			set{ m_shootRange = value; }
		}

		/// <summary>
		/// 弾の種類を取得または設定します。
		/// </summary>
		public Type BulletType
		{
			get{ return m_bulletType; }
			set{ m_bulletType = value; }
		}

		public AbstractMovableUnit AttackTarget { get; set; }

		public float FireInterval
		{
			get{ return m_attackInterval; }
			set{ m_attackInterval = value; }
		}

		public float ExplosionRadius
		{
			get{ return m_explosionRadius; }
			set{ m_explosionRadius = value; }
		}

		public float ExplosionEffectDuration
		{
			get{ return m_explosionEffectDuration; }
			set{ m_explosionEffectDuration = value; }
		}

		public MovableUnitSide Side { get; set; }
		#endregion

		#region Hilighted Property
		/// <summary>
		/// 通常時のマテリアル名を取得または設定します。
		/// </summary>
		protected string MaterialName { get; set; }

		/// <summary>
		/// ハイライト時のマテリアル名を取得または設定します。
		/// </summary>
		protected string HighlightedMaterialName { get; set; }

		/// <summary>
		/// ハイライト設定を取得または設定します。
		/// </summary>
		public virtual bool Highlighted
		{
			get
			{
				// With no scene node the getter reports false, even if the flag is set.
				if( SceneNode == null )
				{
					return false;
				}
				
				return m_hilighted;
			}
			set
			{
				if( m_hilighted == value )
				{
					return;
				}

				// The flag is stored before the node and state checks, so a value set while the
				// unit has no node or is terminated is kept but its material is not applied.
				m_hilighted = value;

				if( SceneNode == null )
				{
					return;
				}

				if( State == MovableUnitState.Terminated )
				{
					return;
				}

				// CreateSceneNode attached the visual as the first object, so index 0 reaches it.
				var movableObject = SceneNode.GetAttachedObject( 0 );
				var entity = movableObject as Entity;
				
				if( m_hilighted )
				{
					if( !string.IsNullOrEmpty( HighlightedMaterialName ) )
					{
						entity.SetMaterialName( HighlightedMaterialName );
					}
				}
				else
				{
					if( !string.IsNullOrEmpty( MaterialName ) )
					{
						entity.SetMaterialName( MaterialName );
					}
				}
			}
		}
		protected bool m_hilighted;
		#endregion

		#region Method
		/// <summary>
		/// シーンノードを作成します。
		/// </summary>
		virtual public void CreateSceneNode( SceneNode parentSceneNode, MovableObject movableObject )
		{
			//シーンノード作成
			SceneNode = parentSceneNode.CreateChildSceneNode();
			//ビジュアルをアタッチ
			SceneNode.AttachObject( movableObject );
			//サイズを1/100にする
			SceneNode.SetScale( 0.01f, 0.01f, 0.01f );
			
			// The back-reference lets code that holds the scene object reach this unit.
			movableObject.UserObject = this;
		}

		/// <summary>
		/// パラメータを設定します。
		/// </summary>
		virtual public void SetupParameters()
		{
			State = MovableUnitState.Active;
			// 80 is a default; subclasses overwrite it after calling this.
			CollectableResources = 80.0f;
		}
		
		/// <summary>
		/// 毎フレーム行なう処理。
		/// </summary>
		virtual public void Update( float delta )
		{
			if( SceneNode == null )
			{
				return;
			}

			if( State == MovableUnitState.Terminated )
			{
				return;
			}

			// Moving runs first so orientation sees this frame's velocity; attacking runs last and
			// may change the movement state for the next frame.
			UpdateMoving( delta );
			UpdateOrientation();
			UpdateAttacking( delta );
		}

		private void UpdateMoving( float delta )
		{
			if( m_movingState == MovableUnitMovingState.Moving )
			{
				if( MovingPath == null )
				{
					logger.Error( "MovingPath == null" );
				}

				// The waypoint uses the tile position plus the offset, the same frame that
				// TracePath aims at.
				var destPosition = MovingPath[m_currentTargetMapChipIndex].Position + OffsetPositionToMapCoord;
				var originPosition = SceneNode.Position;

				var cross = Velocity.NormalisedCopy;
				// Projects the node's offset from the waypoint onto the travel direction; it turns
				// positive once the node has passed the waypoint. For example, velocity (1,0,0)
				// with the waypoint at x=5 and the node at x=5.2 gives 0.2.
				var dot = cross.x * (originPosition.x - destPosition.x) + cross.y * (originPosition.y - destPosition.y) + cross.z * (originPosition.z - destPosition.z);

				if( dot > 0 )
				{
					// At the last waypoint the unit stops where it is, slightly past the tile, and
					// does not move this frame.
					if( m_currentTargetMapChipIndex + 1 == MovingPath.Count )
					{
						//最後の目的地に到達したのでとまる
						m_movingState = MovableUnitMovingState.Standby;
						return;
					}
					else
					{
						//経路移動
						++m_currentTargetMapChipIndex;
						// Later segments run tile to tile at Speed and are not re-aimed from the
						// node's actual position.
						Velocity = MovingPath[m_currentTargetMapChipIndex].Position - MovingPath[m_currentTargetMapChipIndex - 1].Position;
						Velocity = Speed * Velocity.NormalisedCopy;
					}
				}
				
				//移動する
				SceneNode.Position += Velocity * delta;
			}
			else if( m_movingState == MovableUnitMovingState.Paused )
			{
				// A paused unit resumes only after AttackTarget has been cleared, through death or
				// by leaving range.
				if( AttackTarget == null )
				{
					m_movingState = MovableUnitMovingState.Moving;
				}
			}
		}
		
		private void UpdateOrientation()
		{
			// Faces the target while one exists, and otherwise faces the travel direction; both
			// cases pass the negated vector, so they use the same convention.
			if( AttackTarget != null && AttackTarget.SceneNode != null )
			{
				var attackTargetVec = (AttackTarget.SceneNode.Position - SceneNode.Position);
				SceneNode.SetDirection( -attackTargetVec, Node.TransformSpace.TS_PARENT );
			}
			else
			{
				if( m_movingState == MovableUnitMovingState.Moving )
				{
					SceneNode.SetDirection( -Velocity, Node.TransformSpace.TS_PARENT );
				}
			}
		}

		private void UpdateAttacking( float delta )
		{
			// A unit without a bullet type never fires or picks a target.
			if( BulletType == null )
			{
				return;
			}

			if( m_destinationAttackTarget != null && m_destinationAttackTarget.State == MovableUnitState.Active )
			{
				var distance = (m_destinationAttackTarget.SceneNode.Position - SceneNode.Position);

				if( distance.Length <= m_shootRange )
				{
					AttackTarget = m_destinationAttackTarget;
					m_destinationAttackTarget = null;
					// Standby ends the walk, so the rest of the path is dropped once the ordered
					// target is in range.
					m_movingState = MovableUnitMovingState.Standby;
				}
			}

			if( AttackTarget != null )
			{
				// A target that is terminated or has left range is dropped here, and a new one can
				// be picked next frame.
				if( AttackTarget.State == MovableUnitState.Terminated )
				{
					AttackTarget = null;
				}
				else
				{
					var distance = (AttackTarget.SceneNode.Position - SceneNode.Position);

					if( distance.Length > m_shootRange )
					{
						AttackTarget = null;
					}
					else
					{
						// The interval is added rather than assigned, so any overshoot carries
						// over. With an interval of 1.0 and frames of 0.3, the first shot fires at
						// once and the timer goes 0.7, 0.4, 0.1, −0.2, so the next shot fires on
						// the fifth frame with the timer at 0.8.
						if( m_attackTimer <= 0 )
						{
							m_attackTimer += m_attackInterval;
							SmallTactics.GameObject.Bullets.BulletManager.CreateBullet( BulletType, this, AttackTarget );
						}
					}
				}
			}
			else if( AttackTarget == null )
			{
				// Takes the first active enemy within range in list order, not the nearest one.
				foreach( var unit in MovableUnitManager.MovableUnitList )
				{
					if( unit.State != MovableUnitState.Active )
					{
						continue;
					}

					if( unit.Side == Side )
					{
						continue;
					}

					var distance = (unit.SceneNode.Position - SceneNode.Position);
					if( distance.Length <= m_shootRange )
					{
						AttackTarget = unit;

						// Only computer units change movement when they pick a target, and only
						// while not in Standby. MoveAndAttack keeps walking while firing;
						// PauseAndAttack halts until the target clears.
						if( Side == MovableUnitSide.Computer && m_movingState != MovableUnitMovingState.Standby )
						{
							switch( ActionPattern )
							{
								case MovableUnitActionPattern.MoveAndAttack:
									break;
								
								case MovableUnitActionPattern.PauseAndAttack:
									//停止する。
									m_movingState = MovableUnitMovingState.Paused;
									break;
							}
						}
						break;
					}
				}
			}
			
			// The timer counts down only while positive, so it rests at zero or a small negative
			// value until the next shot.
			if( m_attackTimer > 0 )
			{
				m_attackTimer -= delta;
			}
		}

		/// <summary>
		/// ビジュアルを破棄します。
		/// </summary>
		virtual public void DestroyVisual()
		{
			if( SceneNode == null )
			{
				logger.Error( "SceneNode == null." );
				return;
			}

			//エンティティをデタッチしてデストロイ
			var movableObject = SceneNode.GetAttachedObject(0);
			SceneNode.DetachObject( movableObject );
			SceneNode.Creator.DestroyEntity( movableObject as Entity );
		}

		/// <summary>
		/// シーンノードを破棄します。
		/// </summary>
		virtual public void DestroySceneNode()
		{
			if( SceneNode == null )
			{
				logger.Error( "SceneNode == null." );
				return;
			}

			if( SceneNode.ParentSceneNode == null )
			{
				logger.Error( "SceneNode.ParentSceneNode == null." );
				return;
			}

			//ノードを削除
			SceneNode.ParentSceneNode.RemoveAndDestroyChild( SceneNode.Name );
			// Clearing the reference makes Update and Highlighted treat the unit as gone.
			SceneNode = null;
		}

		/// <summary>
		/// 指定したルートをトレースするよう指示します。
		/// </summary>
		public void TracePath( List<MapChip> movingPath, AbstractMovableUnit attackTarget )
		{
			if( movingPath == null )
			{
				string message = "movingPath == null.";
				logger.Warn( message );
				return;
			}

			// The destination target is stored even when the path turns out to be empty.
			m_destinationAttackTarget = attackTarget;

			if( movingPath.Count == 0 )
			{
				string message = "movingPath.Count == 0.";
				logger.Warn( message );
				return;
			}
			
			m_movingPath = movingPath;
			m_movingState = MovableUnitMovingState.Moving;
			m_currentTargetMapChipIndex = 0;
			// The first leg aims from the node's current position at the first tile plus the
			// offset, so SceneNode must already exist.
			Velocity = Speed * (MovingPath[m_currentTargetMapChipIndex].Position + OffsetPositionToMapCoord - SceneNode.Position).NormalisedCopy;
		}

		/// <summary>
		/// ダメージを受ける処理。
		/// </summary>
		public void Damage( float attackPoint )
		{
			// Hit points can go below zero; any value at or under zero creates an explosion sized
			// by this unit's radius and duration, then hands the unit to the manager for removal.
			HitPoint -= attackPoint;
			
			if( HitPoint <= 0f )
			{
				//爆発を作成
				SmallTactics.GameObject.Explosions.ExplosionManager.CreateExplosion( typeof( SimpleExplosion ), this, m_explosionRadius, m_explosionEffectDuration );
				
				//移動ユニットを破棄
				MovableUnitManager.DestroyMovableUnit( this );
			}

		}
		#endregion
	}
}
