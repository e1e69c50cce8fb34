/*
 * Owns every live Weapon. It creates launched weapons and placed items with distinct entity
 * numbers, finds the item nearest a point, and advances all weapons each frame, dropping those
 * whose update returns false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MogreNewt;
using Mogre;


namespace Motoclash
{
	class WeaponManager
	{
		/// <summary>
		/// Incremented after each creation, so every weapon and item gets a distinct name.
		/// </summary>
		uint mEntityCount;
		SceneManager SceneManager;
		World World;

		ArrayList mWeaponList = new ArrayList();

    public WeaponManager(SceneManager mgr, World world)
		{
			SceneManager = mgr;
			World = world;
		}

    public Weapon CreateWeapon(String mesh, SceneNode owner, Body ownerbody, MaterialID material, Weapon.WeaponType type, float damage, float timeout, bool canHitOwner)
		{
			Weapon w = new Weapon(SceneManager, World, mesh, mEntityCount++, material, owner, ownerbody, type, damage, timeout, canHitOwner);
			mWeaponList.Add(w);
			return w;
		}

		public void CreateItem(String mesh, MaterialID material, int typeID, Vector3 position)
		{
      Weapon.WeaponType type;
			// typeID 0, 1 and 2 give drop, fire and tracking items; any other value gives a fire
			// item.
			switch(typeID)
			{
				case 0:
          type = Weapon.WeaponType.ITEM_DROP;
					break;
				case 1:
          type = Weapon.WeaponType.ITEM_FIRE;
					break;
				case 2:
          type = Weapon.WeaponType.ITEM_TRACKING;
					break;
				default:
          type = Weapon.WeaponType.ITEM_FIRE;
					break;
			}
			
		// Items have no owner and a timeout of 0, so the constructor leaves them unplaced and here
		// they are stopped and moved to position.
		Weapon w = CreateWeapon(mesh, null, null, material, type, 0, 0, false);

        w.ZeroVelocity();
			w.SetPosition(position);
		}
	
		public SceneNode getClosest(Vector3 pos)
		{
			float min = 3000;
			SceneNode closest = null;
      float distance;

			foreach (Weapon w in mWeaponList)
			{
				if (w != null)
				{
					if (w.Node != null)
					{
            if (w.Type == Weapon.WeaponType.ITEM_TRACKING || w.Type == Weapon.WeaponType.ITEM_FIRE || w.Type == Weapon.WeaponType.ITEM_DROP)
						{
							
							distance = (w.Position - pos).Length;

              // When the height gap exceeds half the distance, the distance becomes 1001; e.g.
              // distance 100 with gap 60 gives 40 < 50.
              if (distance - Mogre.Math.Abs(w.Position.y - pos.y) < distance / 2.0f)
                distance = 1001;

							if (distance < min)
							{
								min = distance;
								closest = w.Node;
							}
						}
					}
				}
			}
			return closest;
		}

		public void update(float elapsed)
		{
			// Removal waits for a second pass because changing the ArrayList inside its foreach
			// would throw.
			List<Weapon> toremove = new List<Weapon>();
			foreach (Weapon w in mWeaponList)
				if (!w.update(elapsed))
					toremove.Add(w);
			
			foreach (Weapon w in toremove)
				mWeaponList.Remove(w);
			toremove.Clear();
			
		}
	}
}
