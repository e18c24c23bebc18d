/*
 * Spawned for one hit, it grows a paint splat over 0.15 seconds. Each frame it redraws the splat
 * through SplatManager, using a size that rises linearly to full and a rotation chosen once. When
 * the time is up it destroys its own object.
 */
using UnityEngine;

public class SplatAnimatedNode : MonoBehaviour 
{

	const float animateTime = 0.15f;

	RaycastHit mRaycastHit;
	Texture mSplat;
	Texture mHeightmap;
	Color mSplatColor;
	float mSplatSize;

	float mElapse;
	float mAngle;

	public static void Create(RaycastHit raycastHit,Texture splat, Texture heightmap, Color splatColor,  float splatSize)
	{
		
		GameObject go = YHUtils.Instantiate ("Entities/Cache/SplatAnimatedNode");
		go.GetComponent<SplatAnimatedNode> ().Show (raycastHit,splat, heightmap, splatColor, splatSize);
	}

	void Show (RaycastHit raycastHit,Texture splat, Texture heightmap, Color splatColor,  float splatSize)
	{
		// With integer arguments, Random.Range returns a whole angle from 0 to 359.
		mAngle = Random.Range (0, 360);
		mSplat = splat;
		mHeightmap = heightmap;
		mSplatColor = splatColor;
		mSplatSize = splatSize;
		mRaycastHit = raycastHit;
	}

	void Update () {
		mElapse += Time.deltaTime;

		// After 0.075 seconds the scale is 0.5. The clamp holds it at 1 once the time has passed.
		float scale = Mathf.Clamp01(mElapse / animateTime);

		SplatManager.instance.Draw (mRaycastHit, mSplat, mHeightmap, mSplatColor, mSplatSize * scale, mAngle);
		// The frame that passes the limit still draws at full size before the object is destroyed.
		if (mElapse > animateTime) {
			Destroy (gameObject);
		}
	}
}
