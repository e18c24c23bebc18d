// Stand-in for the maker's helper class YHUtils: instantiating Resources prefabs, re-parenting, finding children by
// name (inactive ones too) and the scene's root canvas.
using UnityEngine;

public static class YHUtils
{
    public static GameObject Instantiate(string resPath)
    {
        return Object.Instantiate(Resources.Load<GameObject>(resPath));
    }

    // Under a parent the instance keeps the prefab's own local pose.
    public static GameObject Instantiate(string resPath, Transform parent)
    {
        return Object.Instantiate(Resources.Load<GameObject>(resPath), parent);
    }

    public static GameObject Instantiate(string resPath, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
    {
        return SetLocalPose(Instantiate(resPath, parent), localPosition, localRotation, localScale);
    }

    public static GameObject AddChild(GameObject child, Transform parent)
    {
        return AddChild(child, parent, Vector3.zero, Quaternion.identity, Vector3.one);
    }

    public static GameObject AddChild(GameObject child, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
    {
        child.transform.SetParent(parent, false);
        return SetLocalPose(child, localPosition, localRotation, localScale);
    }

    static GameObject SetLocalPose(GameObject go, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
    {
        Transform t = go.transform;
        t.localPosition = localPosition;
        t.localRotation = localRotation;
        t.localScale = localScale;
        return go;
    }

    // Depth first through all descendants, inactive ones too; null if there is none of that name.
    public static GameObject FindGameObjectByNameInAllChildren(this GameObject root, string name)
    {
        foreach (Transform child in root.transform)
        {
            if (child.name == name) return child.gameObject;
            GameObject found = FindGameObjectByNameInAllChildren(child.gameObject, name);
            if (found != null) return found;
        }
        return null;
    }

    // The direct children only, inactive ones too.
    public static GameObject FindGameObjectByName(GameObject parent, string name)
    {
        foreach (Transform child in parent.transform)
        {
            if (child.name == name) return child.gameObject;
        }
        return null;
    }

    public static T FindComponent<T>(GameObject root, string childName) where T : Component
    {
        GameObject found = FindGameObjectByNameInAllChildren(root, childName);
        return found != null ? found.GetComponent<T>() : null;
    }

    // The scene's canvas; when there is none, one is made (drawn by the main camera) with a "PopupLayer" child.
    public static Canvas RootCanvas
    {
        get
        {
            Canvas canvas = Object.FindObjectOfType<Canvas>();
            if (canvas != null) return canvas;
            canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
            canvas.worldCamera = Camera.main;
            new GameObject("PopupLayer", typeof(RectTransform)).transform.SetParent(canvas.transform, false);
            return canvas;
        }
    }
}
