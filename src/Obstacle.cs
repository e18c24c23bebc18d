/*
 * Obstacle entity built from a template. Create instantiates the template prefab and attaches a
 * separate Obstacle to each active object with a Renderer under the instance, so one prefab can
 * yield several pieces that take damage independently. Each piece's hp is the template hp scaled
 * by the current level's factor, and a piece destroys itself with effects when its hp reaches
 * zero.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 障碍-基类
/// </summary>
public class Obstacle : Entity
{
	public ObstacleTemplate template { get; private set; }
	public override Type type => Type.obstacle;

	public static List<Obstacle> Create( ObstacleTemplate template, Transform parent )
	{
		var renders = YHUtils.Instantiate( template.prefabPath, parent ).GetComponentsInChildren<Renderer>();
		var list = new List<Obstacle>();
		for (int i = 0, count = renders.Length; i < count; i++)
		{
			var item = renders[i].gameObject.AddComponent<Obstacle>();
			item.Init( template );
			list.Add( item );
		}
		return list;
	}


	Collider mCollider;
	public override Vector3 center => mCollider.bounds.center;

	protected virtual void Init( ObstacleTemplate t )
	{
		template = t;
		// The cast truncates: hp 10 with factor 1.25 gives 12.
		hp = (int)(t.hp * LevelManager.instance.level.template.obstacleHPfactor);

		mCollider = GetComponent<Collider>();
	}

	public override void BeAttack( int ATK )
	{
		if (hp > 0 && ATK > 0)
		{
			hp -= ATK;
			if (hp <= 0)
			{
				Destroy();
			}
			base.BeAttack( ATK );
		}
	}
	public override void Destroy()
	{
		base.Destroy();
		GameManager.PlayEffect3D( "1021", base.transform.position );
		// Detaching the spawned effect lets it outlive this object, which is destroyed on the next
		// line.
		GameManager.PlayITOEffect( template.destroyEffect, transform, 2 ).parent = null;
		Destroy( this.gameObject );
	}
}
