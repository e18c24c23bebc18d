using UnityEngine;

/// <summary>
/// Builds the child objects of the code-built views (they have no prefab).
/// </summary>
public static class ViewNode {
    /// <summary>
    /// Adds a UI child with a RectTransform under the parent and returns its component T.
    /// </summary>
    public static T Add<T>(Transform parent, string name) where T : Component {
        var node = new GameObject(name, typeof(RectTransform));
        node.transform.SetParent(parent, false);
        T component = node.GetComponent<T>();
        if (!component) component = node.AddComponent<T>();
        return component;
    }
}
