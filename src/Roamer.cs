/*
 * Character base that inserts a RootNode between the transform and its children. Each frame it
 * follows a list of navigation waypoints, tilts the root node to match the ground and feeds the
 * agent's squared speed to the animator. SetDestination loads the waypoints and sets isMoving.
 * Update advances through them and, once the last path is done, clears isMoving and invokes the
 * callback. StopMove cancels the move without invoking the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>游荡者</summary>
public abstract class Roamer : Character
{
    /// <summary>节点</summary>
    protected Transform rootNode { get; private set; }

    /// <summary>移动中</summary>
    public bool isMoving { get; private set; }

    private int mAniSpeedID = -1;
    private int mMovingTicks = 2;
    private List<Vector3> mDestinations = new List<Vector3>();
    private Action onMoveCompleted;
    private int mNextDestinationIndex;
    protected bool enableDynamicTilt = true;

    protected override void Awake()
    {
        base.Awake();

        mAniSpeedID = Animator.StringToHash("Speed");

        //创建根节点，并把所有子节点移到其下
        var parts = new Transform[transform.childCount];
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i] = transform.GetChild(i);
        }
        // RootNode is created after the collection, so it is not moved under itself.
        rootNode = YHUtils.AddChild(new GameObject("RootNode"), transform).transform;
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].parent = rootNode;
        }
    }

    protected override void Update()
    {
        base.Update();

        // The counter decrements every frame; SetDestination sets it to 8, delaying the waypoint
        // and completion checks for eight frames.
        if (--mMovingTicks < 0 && isMoving)
        {
            if (mNextDestinationIndex < mDestinations.Count)
            {
                //将到达导航目的地的时候，切到下一个目的地
                if ((agent.nextPosition - agent.pathEndPosition).sqrMagnitude < 1)
                {
                    agent.destination = mDestinations[mNextDestinationIndex++];
                }
            }
            else if (!agent.hasPath)
            {
                isMoving = false;
                onMoveCompleted?.Invoke();
            }
        }

        //倾斜
        if (enableDynamicTilt)
        {
            // The tilt averages the ground normals under the body and half a unit ahead, on the
            // default layer only, falling back to up if nothing is within 2 units.
            var raycastHitResults = Vector3.up;
            RaycastHit hit;
            if (Physics.Raycast(new Ray(transform.position + Vector3.up, Vector3.down), out hit, 2, GameManager.LayerMask_Default))
            {
                raycastHitResults = hit.normal;
            }
            if (Physics.Raycast(new Ray(transform.position + transform.forward * 0.5f + Vector3.up, Vector3.down), out hit, 2, GameManager.LayerMask_Default))
            {
                raycastHitResults += hit.normal;
            }

            // The summed normal is converted into local space, so the tilt is relative to the
            // object's heading.
            var rotation = Quaternion.FromToRotation(Vector3.up, transform.worldToLocalMatrix.MultiplyVector(raycastHitResults));
            // Eases toward the tilt at 16×deltaTime per frame.
            rootNode.localRotation = Quaternion.Lerp(rootNode.localRotation, rotation, Time.deltaTime * 16);
        }

        // Speed receives the squared velocity; for example, 2 units per second gives 4.
        animator.SetFloat(mAniSpeedID, agent.velocity.sqrMagnitude);
    }

    public void SetDestination(Vector3 destination, Action callback = null)
    {
        var ds = new List<Vector3>();
        ds.Add(destination);
        SetDestination(ds, callback);
    }

    public void SetDestination(List<Vector3> destinations, Action callback)
    {
        isMoving = true;
        mMovingTicks = 8;
        onMoveCompleted = callback;

        mDestinations.Clear();
        mDestinations.AddRange(destinations);
        mNextDestinationIndex = 0;
        // destinations must hold at least one point, because the first one is assigned
        // immediately.
        agent.destination = mDestinations[mNextDestinationIndex++];
    }

    public void StopMove()
    {
        if (isMoving)
        {
            isMoving = false;
            // Targeting the current position halts the agent, and onMoveCompleted is not invoked.
            agent.destination = transform.position;
        }
    }
}
