/*
 * Shows queued talk lines in one shared box. Show builds the box under the popup layer on first
 * use and keeps it in a static field, then enqueues the line; Next takes the next line, sets its
 * text, icon and countdown, and Update calls Next when the countdown runs out. Hide, also reached
 * when the queue is empty, destroys the box and clears the field, so the next Show builds a new
 * one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Talk lines under the popup layer, shown one after the other, each for its duration; the box
/// goes away after the last line or on Hide.
/// </summary>
public class TalkTips : MonoBehaviour {
    Text mtext_Text;
    public Text cctext_Text { get {
            if (mtext_Text == null) mtext_Text = transform.Find("text").GetComponent<Text>();
            return mtext_Text;
        } }
    Image micon_Image;
    public Image ccicon_Image { get {
            if (micon_Image == null) micon_Image = transform.Find("icon").GetComponent<Image>();
            return micon_Image;
        } }

    struct Line {
        public string text, icon, playerEmoji;
        public float duration;
    }

    static TalkTips sTalkTips;
    readonly Queue<Line> mLines = new Queue<Line>();
    float mRemaining;

    public static void Show(string text, string icon, string playerEmoji, float duration) {
        // Unity's object test counts a destroyed box as absent too.
        bool showing = sTalkTips;
        if (!showing) {
            var root = ViewNode.Add<RectTransform>(GameManager.popupLayer, "TalkTips");
            ViewNode.Add<Image>(root, "icon");
            ViewNode.Add<Text>(root, "text");
            sTalkTips = root.gameObject.AddComponent<TalkTips>();
        }
        sTalkTips.mLines.Enqueue(new Line { text = text, icon = icon, playerEmoji = playerEmoji, duration = duration });
        // An existing box shows the new line only after the lines ahead of it have run out.
        if (!showing) sTalkTips.Next();
    }

    public static void Hide() {
        if (!sTalkTips) return;
        Destroy(sTalkTips.gameObject);
        sTalkTips = null;
    }

    void Update() {
        mRemaining -= Time.deltaTime;
        if (mRemaining <= 0f) Next();
    }

    void Next() {
        if (mLines.Count == 0) {
            Hide();
            return;
        }
        Line line = mLines.Dequeue();
        mRemaining = line.duration;
        cctext_Text.text = line.text;
        ccicon_Image.sprite = UGUIAtlas.GetSprite(line.icon);
        // The player's face for the line shows over its lifebar.
        if (!string.IsNullOrEmpty(line.playerEmoji) && Player.active) Player.active.ShowEmoji(line.playerEmoji);
    }
}
