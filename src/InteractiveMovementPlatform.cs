/*
 * Platform that slides along a straight track from its start position to relativeMovement in local
 * space. It waits idle until Active is called; then fallback acceleration pulls it toward the
 * start. Each hit switches it to advance with hitAcc, which lasts hitAccDuration seconds after the
 * latest hit. Passing the end sets reached, which stops all motion for good and removes the track
 * line. The state setter starts and stops the fan on each change.
 */
using UnityEngine;
using DG.Tweening;

public class InteractiveMovementPlatform : InteractiveObject
{
	public enum State
	{
		idle,
		fallback,
		advance,
		reached
	}

	public State state
	{
		get
		{
			return mState;
		}
		private set
		{
			// Effects run only on a real change, so repeated assignments are harmless.
			if (mState != value)
			{
				mState = value;

				switch (mState)
				{
					case State.fallback:
						// The fan spins silently only if fallback pushes forward; with the default
						// negative value it stops.
						if (platformFallbackAcc > 0)
						{
							PlayFlabellum(false);
						}
						else
						{
							StopFlabellum();
						}
						break;
					case State.advance:
						PlayFlabellum(true);
						break;
					case State.reached:
						if (reachedSoundKey != "")
						{
							SampleSound2D.PlayEffect(reachedSoundKey);
						}
						PlayFlabellum(false);
						Destroy(mDottedLine.gameObject);
						break;
				}
			}
		}
	}
	[Header("抵达音效")]
	public string reachedSoundKey = "";
	[Header("相对移动偏移")]
	public Vector3 relativeMovement = Vector3.right;
	[Header("击打后加速度/持续时长")]
	[Space(20)]
	public float hitAcc = 10f;
	public float hitAccDuration = 1f;
	[Header("回退加速度")]
	public float platformFallbackAcc = -10f;
	[Header("最大移动速度")]
	public float maxSpeed = 16f;

	private State mState;
	private Vector3 mOriginPoint = Vector3.zero;
	private Vector3 mEndPoint = Vector3.zero;
	private float mAdvanceRemaining;
	private float mSpeed;
	private float mPosition;
	private float mLength;

	private Transform mFlabellum;
	private GameObject mFlabellumEffect;

	private LineRenderer mDottedLine;

	protected override void Awake()
	{
		base.Awake();
		mOriginPoint = transform.position;
		// Both track ends are fixed in world space at Awake, using the rotation and scale the
		// transform had then.
		mEndPoint = transform.localToWorldMatrix.MultiplyPoint(relativeMovement);
		mLength = (mEndPoint - mOriginPoint).magnitude;

		mFlabellum = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "top").transform;
		mFlabellumEffect = GameManager.PlayITOEffect("triggeritem_fan", mFlabellum).gameObject;
		mFlabellumEffect.SetActive(false);

		// 虚线框
		mDottedLine = YHUtils.Instantiate("Entities/Cache/DottedLine", transform).GetComponent<LineRenderer>();
		// setPos 需要抬高一下JC面板才有的高度
		var trueHeightOffset = transform.GetChild(0).position - transform.position;
		mDottedLine.SetPositions(new Vector3[] { mOriginPoint + trueHeightOffset, mEndPoint + trueHeightOffset });
	}

	public void Active()
	{
		if (state == State.idle)
		{
			state = State.fallback;
		}
	}

	public override void BeAttack(int ATK)
	{
		base.BeAttack(ATK);
		if (state == State.fallback)
		{
			state = State.advance;
		}
		// Hits while idle or reached leave the state unchanged but still refresh the timer.
		mAdvanceRemaining = hitAccDuration;
	}

	void Update()
	{
		if (state == State.idle || state == State.reached)
		{
			return;
		}

		var nAcc = platformFallbackAcc;
		if (state == State.advance)
		{
			nAcc = hitAcc;

			mAdvanceRemaining -= Time.deltaTime;
			if (mAdvanceRemaining < 0)
			{
				state = State.fallback;
			}
		}

		mSpeed += Time.deltaTime * nAcc;
		// For example, hitAcc 10 reaches a maxSpeed of 16 after 1.6 s of advance.
		mSpeed = Mathf.Clamp(mSpeed, -maxSpeed, maxSpeed);
		mPosition += Time.deltaTime * mSpeed;
		if (mPosition < 0)
		{
			// Speed is zeroed at the start so fallback cannot build up negative speed.
			mSpeed = 0f;
		}
		else if (mPosition > mLength)
		{
			state = State.reached;
		}
		mPosition = Mathf.Clamp(mPosition, 0f, mLength);

		transform.position = mOriginPoint + (mEndPoint - mOriginPoint).normalized * mPosition;
	}

	void PlayFlabellum(bool needSound)
	{
		mFlabellum.DOKill();
		// Spins a relative 360 degrees every 0.5 s, endlessly.
		mFlabellum.DOLocalRotate(new Vector3(0, 360, 0), 0.5f, RotateMode.FastBeyond360).SetRelative(true).SetLoops(-1, LoopType.Incremental);
		mFlabellumEffect.SetActive(true);
		if (needSound)
		{
			SampleSound2D.PlayEffect("1031");
		}
	}

	void StopFlabellum()
	{
		mFlabellum.DOKill();
		mFlabellumEffect.SetActive(false);
	}
}
