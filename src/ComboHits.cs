/*
 * Shows a combo-hit counter. The static Show creates one instance from a prefab under the given
 * parent the first time it is called, and adds a hit on every call. Each Add raises the count,
 * pops the number and a randomly rotated background with short scale tweens, and restarts a
 * 3-second timer that destroys the object. OnDestroy clears the static reference, so the next Show
 * builds a new counter that starts from zero. Child objects and components are looked up on first
 * use and cached in fields.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ComboHits : MonoBehaviour {
	GameObject mComboHits;
	public GameObject ccComboHits { get {
			if (!mComboHits) mComboHits = this.gameObject;
			return mComboHits;
		} }
	Transform mComboHitsTransform;
	public Transform ccComboHitsTransform { get {
			if (!mComboHitsTransform) mComboHitsTransform = ccComboHits.transform;
			return mComboHitsTransform;
		} }
	RectTransform mComboHits_RectTransform;
	public RectTransform ccComboHits_RectTransform { get {
			if (mComboHits_RectTransform == null) mComboHits_RectTransform = ccComboHits.GetComponent<RectTransform> ();
			return mComboHits_RectTransform;
		} }
	
	GameObject mbg;
	public GameObject ccbg { get {
			// The lookup runs again whenever the cached field is null or its object has been
			// destroyed, because Unity overloads the bool conversion.
			if (!mbg) mbg = this.gameObject.FindGameObjectByNameInAllChildren("bg");
		return mbg;
		} }
	Transform mbgTransform;
	public Transform ccbgTransform { get {
			if (!mbgTransform) mbgTransform = ccbg.transform;
			return mbgTransform;
		} }
	RectTransform mbg_RectTransform;
	public RectTransform ccbg_RectTransform { get {
			if (mbg_RectTransform == null) mbg_RectTransform = ccbg.GetComponent<RectTransform> ();
			return mbg_RectTransform;
		} }
	CanvasRenderer mbg_CanvasRenderer;
	public CanvasRenderer ccbg_CanvasRenderer { get {
			if (mbg_CanvasRenderer == null) mbg_CanvasRenderer = ccbg.GetComponent<CanvasRenderer> ();
			return mbg_CanvasRenderer;
		} }
	Image mbg_Image;
	public Image ccbg_Image { get {
			if (mbg_Image == null) mbg_Image = ccbg.GetComponent<Image> ();
			return mbg_Image;
		} }

	GameObject mcount;
	public GameObject cccount { get {
			if (!mcount) mcount = this.gameObject.FindGameObjectByNameInAllChildren("count");
		return mcount;
		} }
	Transform mcountTransform;
	public Transform cccountTransform { get {
			if (!mcountTransform) mcountTransform = cccount.transform;
			return mcountTransform;
		} }
	RectTransform mcount_RectTransform;
	public RectTransform cccount_RectTransform { get {
			if (mcount_RectTransform == null) mcount_RectTransform = cccount.GetComponent<RectTransform> ();
			return mcount_RectTransform;
		} }
	CanvasRenderer mcount_CanvasRenderer;
	public CanvasRenderer cccount_CanvasRenderer { get {
			if (mcount_CanvasRenderer == null) mcount_CanvasRenderer = cccount.GetComponent<CanvasRenderer> ();
			return mcount_CanvasRenderer;
		} }
	Text mcount_Text;
	public Text cccount_Text { get {
			if (mcount_Text == null) mcount_Text = cccount.GetComponent<Text> ();
			return mcount_Text;
		} }
	Outline mcount_Outline;
	public Outline cccount_Outline { get {
			if (mcount_Outline == null) mcount_Outline = cccount.GetComponent<Outline> ();
			return mcount_Outline;
		} }
	Shadow mcount_Shadow;
	public Shadow cccount_Shadow { get {
			if (mcount_Shadow == null) mcount_Shadow = cccount.GetComponent<Shadow> ();
			return mcount_Shadow;
		} }

	/// <summary>
	/// Holds the single shared counter; it is null before the first Show and after each
	/// destruction.
	/// </summary>
	static ComboHits comboHits;
	public static void Show (Transform parent){
		if (!comboHits) {
			comboHits = YHUtils.Instantiate ("UI/Prefabs/ComboHits", parent).AddComponent<ComboHits> ();
		}
		comboHits.Add ();
	}

	void Awake(){
		Text[] texts = this.GetComponentsInChildren<Text> ();
		foreach (var text in texts) {
			// A Text child whose name starts with "@" gets the text that StringTemplate.Tem
			// returns for that name; other Text children keep their prefab text.
			if (text.name.StartsWith ("@")) {
				text.text = StringTemplate.Tem(text.name).text;
			}
		}
	}

	void OnDestroy(){
		comboHits = null;
	}
	int mCombo;
	public void Add(){
		mCombo++;
		cccount_Text.text = mCombo.ToString ();
		// DOKill(false) stops a running scale tween without completing it, so hits in quick
		// succession restart the pop from 1.5 instead of stacking tweens.
		cccountTransform.DOKill (false);
		cccountTransform.localScale = Vector3.one * 1.5f;
		cccountTransform.DOScale (1f, 0.15f).SetEase (Ease.OutBack);
		// The background moves left by half the number's width; for example, a preferredWidth of
		// 40 gives x = 60 - 20 = 40.
		ccbg_RectTransform.anchoredPosition = new Vector2 (60f - cccount_Text.preferredWidth * 0.5f, 0f);
		// The int overload of Random.Range excludes the upper bound, so the angle is 0 to 359
		// degrees.
		ccbg_RectTransform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, Random.Range (0, 360)));
		ccbg_RectTransform.DOKill (false);
		ccbg_RectTransform.localScale = Vector3.zero;
		ccbg_RectTransform.DOScale (1f, 0.15f).SetEase (Ease.OutBack);

		// Cancelling before scheduling resets the timer, so the counter hides 3 seconds after the
		// last hit, not the first.
		this.CancelInvoke ("OnAutoHide");
		this.Invoke ("OnAutoHide", 3f);
	}

	void OnAutoHide(){
		// Destroying the object runs OnDestroy, which clears the static reference.
		DestroyImmediate (this.gameObject);
	}
}
