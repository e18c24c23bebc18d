using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toast under the popup layer: one line of text that removes itself after its duration.
/// </summary>
public class Tips : MonoBehaviour {
    Text mtext_Text;
    public Text cctext_Text { get {
            if (mtext_Text == null) mtext_Text = transform.Find("text").GetComponent<Text>();
            return mtext_Text;
        } }

    public static void Show(string text, float width, int fontSize, float duration) {
        var root = ViewNode.Add<RectTransform>(GameManager.popupLayer, "Tips");
        root.sizeDelta = new Vector2(width, fontSize * 2f);
        ViewNode.Add<Text>(root, "text");
        var tips = root.gameObject.AddComponent<Tips>();
        tips.cctext_Text.text = text;
        tips.cctext_Text.fontSize = fontSize;
        Destroy(root.gameObject, duration);
    }
}
