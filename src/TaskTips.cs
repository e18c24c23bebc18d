/*
 * Keeps one shared task hint in the static sTaskTips. Show builds the view under the popup layer
 * on first use, then only refreshes its text, icon and hidden tick. Complete shows the tick and
 * schedules OnAutoHide, which clears the static and destroys the object; OnDestroy clears it too,
 * so the next Show rebuilds the view.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The current task hint under the popup layer; Complete shows the tick and hides it a second
/// later.
/// </summary>
public class TaskTips : MonoBehaviour {
    Text mtext_Text;
    /// <summary>
    /// Found by child name on first access and cached; the names match the children Show creates.
    /// </summary>
    public Text cctext_Text { get {
            if (mtext_Text == null) mtext_Text = transform.Find("text").GetComponent<Text>();
            return mtext_Text;
        } }
    Image micon_Image;
    public Image ccicon_Image { get {
            if (micon_Image == null) micon_Image = transform.Find("icon").GetComponent<Image>();
            return micon_Image;
        } }
    GameObject mcomplete;
    public GameObject cccomplete { get {
            if (!mcomplete) mcomplete = transform.Find("complete").gameObject;
            return mcomplete;
        } }

    static TaskTips sTaskTips;

    public static void Show(string text, string icon) {
        // Unity's null check makes a destroyed hint count as missing, so it is rebuilt.
        if (!sTaskTips) {
            var root = ViewNode.Add<RectTransform>(GameManager.popupLayer, "TaskTips");
            ViewNode.Add<Image>(root, "icon");
            ViewNode.Add<Text>(root, "text");
            ViewNode.Add<Image>(root, "complete");
            sTaskTips = root.gameObject.AddComponent<TaskTips>();
        }
        // A new hint replaces a completed one that is still waiting to hide.
        sTaskTips.CancelInvoke("OnAutoHide");
        sTaskTips.cctext_Text.text = text;
        sTaskTips.ccicon_Image.sprite = UGUIAtlas.GetSprite(icon);
        sTaskTips.cccomplete.SetActive(false);
    }

    public static void Complete() {
        if (!sTaskTips) return;
        sTaskTips.cccomplete.SetActive(true);
        sTaskTips.Invoke("OnAutoHide", 1f);
    }

    void OnAutoHide() {
        // Cleared before Destroy, which waits for the end of the frame, so a Show in the same
        // frame builds a fresh hint instead of reusing the dying one.
        sTaskTips = null;
        Destroy(gameObject);
    }

    void OnDestroy() {
        if (sTaskTips == this) sTaskTips = null;
    }
}
