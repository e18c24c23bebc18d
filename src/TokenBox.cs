/*
 * Shows the wallet's coin and gem counts. Create builds the icon and text children under the
 * parent, then adds the component; its Awake makes it the static instance, writes the current
 * counts and subscribes to GameManager's change events, and OnDestroy unsubscribes. Child lookups
 * are cached on first use.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Coin and gem counts of the wallet, kept current; flying coins and gems head for its icons.
/// </summary>
public class TokenBox : MonoBehaviour {
    Transform mcoinIconTransform;
    public Transform cccoinIconTransform { get {
            if (!mcoinIconTransform) mcoinIconTransform = transform.Find("coinIcon");
            return mcoinIconTransform;
        } }
    Text mcoin_Text;
    public Text cccoin_Text { get {
            if (mcoin_Text == null) mcoin_Text = transform.Find("coin").GetComponent<Text>();
            return mcoin_Text;
        } }
    Transform mgemIconTransform;
    public Transform ccgemIconTransform { get {
            if (!mgemIconTransform) mgemIconTransform = transform.Find("gemIcon");
            return mgemIconTransform;
        } }
    Text mgem_Text;
    public Text ccgem_Text { get {
            if (mgem_Text == null) mgem_Text = transform.Find("gem").GetComponent<Text>();
            return mgem_Text;
        } }

    public static TokenBox instance { get; private set; }

    public static TokenBox Create(Transform parent) {
        var root = ViewNode.Add<RectTransform>(parent, "TokenBox");
        ViewNode.Add<Image>(root, "coinIcon");
        ViewNode.Add<Text>(root, "coin");
        ViewNode.Add<Image>(root, "gemIcon");
        ViewNode.Add<Text>(root, "gem");
        // The component is added last because Awake, which AddComponent runs at once on an active
        // object, looks up the children.
        return root.gameObject.AddComponent<TokenBox>();
    }

    void Awake() {
        instance = this;
        // The events only report later changes, so the current counts are written first.
        OnCoinChanged(GameManager.coin);
        OnGemChanged(GameManager.gem);
        GameManager.onCoinChanged += OnCoinChanged;
        GameManager.onGemChanged += OnGemChanged;
    }

    void OnDestroy() {
        GameManager.onCoinChanged -= OnCoinChanged;
        GameManager.onGemChanged -= OnGemChanged;
        // A newer box's instance is left in place when an older box goes away.
        if (instance == this) instance = null;
    }

    void OnCoinChanged(int coin) {
        cccoin_Text.text = coin.KM();
    }

    void OnGemChanged(int gem) {
        ccgem_Text.text = gem.KM();
    }
}
