// Stand-in for the game's paint renderer SplatManager (global namespace): renderers are not rebuilt, so no
// texture is painted; it keeps the world points it drew (splats) for tests. A splat pays the splat decal check
// points within its world radius (size x SplatDecalProjection.worldSplatSizeScale) once: a painted one goes.
using System.Collections.Generic;
using UnityEngine;

public class SplatManager
{
    public static readonly SplatManager instance = new SplatManager();

    public readonly List<Vector3> splats = new List<Vector3>();

    public void Draw(RaycastHit hit, Color color, float size, bool animated)
    {
        Paint(hit.point, size);
    }

    public void Draw(RaycastHit hit, Texture splat, Texture heightmap, Color color, float size, float angleDegrees)
    {
        Paint(hit.point, size);
    }

    void Paint(Vector3 point, float size)
    {
        splats.Add(point);
        foreach (Collider checkPoint in Physics.OverlapSphere(point, size * SplatDecalProjection.worldSplatSizeScale, GameManager.LayerMask_SplatDecalCheckPoint))
        {
            var decal = checkPoint.GetComponentInParent<SplatDecalProjection>();
            Vector3 position = checkPoint.transform.position;
            Object.DestroyImmediate(checkPoint.gameObject);
            if (decal) decal.OverlapSubPoint(position);
        }
    }

    public void DrawRay(Ray ray, Color color, float size, bool animated, float maxDistance, string brushResPath)
    {
        if (Physics.Raycast(ray, out RaycastHit hit, maxDistance)) Draw(hit, color, size, animated);
    }

    // The floor is probed as the game probes it (Roamer): down from 1 unit above, 2 units, Default layer.
    public void Draw2Floor(Vector3 position, Color color, float size = 0.15f, bool animated = true, string brushResPath = "Entities/Brush/splat01")
    {
        if (Physics.Raycast(new Ray(position + Vector3.up, Vector3.down), out RaycastHit hit, 2f, 1)) Draw(hit, color, size, animated);
    }

    public bool ProjectDecal(Ray ray, out RaycastHit hit, float maxDistance, Texture ghost, Texture decal, float size, float rotation)
    {
        if (!Physics.Raycast(ray, out hit, maxDistance)) return false;
        splats.Add(hit.point);
        return true;
    }
}
