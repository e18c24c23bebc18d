/*
 * A subclass calls Create, which builds a "fill" image and a hidden "emoji" image under a new
 * object and starts the bar full. BeAttack and Recover both go through SetHp. LateUpdate keeps the
 * bar at the target's position plus the offset each frame.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hp bar beside an entity: follows it at the offset, fills by hp / maxHp and shows an emoji
/// over it.
/// </summary>
public abstract class Lifebar : MonoBehaviour {
    Image mfill_Image;
    public Image ccfill_Image { get {
            if (mfill_Image == null) mfill_Image = transform.Find("fill").GetComponent<Image>();
            return mfill_Image;
        } }
    GameObject memoji;
    public GameObject ccemoji { get {
            if (!memoji) memoji = transform.Find("emoji").gameObject;
            return memoji;
        } }
    Image memoji_Image;
    public Image ccemoji_Image { get {
            if (memoji_Image == null) memoji_Image = ccemoji.GetComponent<Image>();
            return memoji_Image;
        } }

    public int hp { get; private set; }
    public int maxHp { get; private set; }
    Transform mTarget;
    Vector3 mOffset;

    protected static T Create<T>(Transform target, Vector3 offset, int maxHp) where T : Lifebar {
        var root = new GameObject(typeof(T).Name);
        ViewNode.Add<Image>(root.transform, "fill");
        ViewNode.Add<Image>(root.transform, "emoji").gameObject.SetActive(false);
        var bar = root.AddComponent<T>();
        bar.mTarget = target;
        bar.mOffset = offset;
        bar.maxHp = maxHp;
        // The direct LateUpdate call after this places the bar before the first frame.
        bar.SetHp(maxHp);
        bar.LateUpdate();
        return bar;
    }

    public void BeAttack(int atk) {
        SetHp(hp - atk);
    }

    public void Recover(int hp) {
        SetHp(this.hp + hp);
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void ShowEmoji(string spriteName) {
        ccemoji_Image.sprite = UGUIAtlas.GetSprite(spriteName);
        ccemoji.SetActive(true);
        // Cancelling first makes a repeated emoji restart the two-second timer, so an earlier
        // pending HideEmoji cannot hide it early.
        CancelInvoke("HideEmoji");
        Invoke("HideEmoji", 2f);
    }

    void HideEmoji() {
        ccemoji.SetActive(false);
    }

    void SetHp(int value) {
        // With maxHp 100 and hp 30, BeAttack(50) gives -20, which clamps to 0 with fill 0;
        // Recover(200) then gives 100 with fill 1.
        hp = Mathf.Clamp(value, 0, maxHp);
        ccfill_Image.fillAmount = (float)hp / maxHp;
    }

    void LateUpdate() {
        if (mTarget) transform.position = mTarget.position + mOffset;
    }
}
