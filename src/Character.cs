/*
 * Base for entities driven by a NavMeshAgent and an Animator. Awake caches both components, and
 * each Update ticks the state machine and feeds the animator a fresh random integer.
 */
using UnityEngine;
using UnityEngine.AI;

public abstract class Character : Entity
{
    public virtual float bodyRadius
    {
        get
        {
            // Scales the agent radius by the x scale, e.g. 0.5 * 2 gives 1. The empty setter
            // ignores assignments unless overridden.
            return agent.radius * transform.localScale.x;
        }
        protected set
        {
        }
    }

    public NavMeshAgent agent { get; private set; }
    public Animator animator { get; private set; }

    protected LiteFSM liteFSM { get; } = new LiteFSM();

    private int mAniRandomValueID = -1;

    protected override void Awake()
    {
        base.Awake();
        agent = GetComponent<NavMeshAgent>();
        animator = GetComponent<Animator>();
        mAniRandomValueID = Animator.StringToHash("RandomValue");
    }

    protected virtual void Update()
    {
        liteFSM.Update(Time.deltaTime);
        // A new value from 0 to 99 each frame.
        animator.SetInteger(mAniRandomValueID, Random.Range(0, 100));
    }

    public virtual void Play()
    {
        animator.Play("idle");
    }
}
