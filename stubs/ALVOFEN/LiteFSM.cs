// Stand-in for the maker's small state machine LiteFSM / LiteFSMState: string-keyed states with enter, update
// and exit callbacks (any may be null), changed through nextState (null stops the machine).
using System;
using System.Collections.Generic;

public class LiteFSMState
{
    public readonly string name;
    public readonly Action<LiteFSMState> onEnter, onUpdate, onExit;

    // Seconds since the state was entered.
    public float TickTime;

    public LiteFSMState(string name, Action<LiteFSMState> onEnter, Action<LiteFSMState> onUpdate, Action<LiteFSMState> onExit)
    {
        this.name = name;
        this.onEnter = onEnter;
        this.onUpdate = onUpdate;
        this.onExit = onExit;
    }
}

public class LiteFSM
{
    readonly Dictionary<string, LiteFSMState> mStates = new Dictionary<string, LiteFSMState>();
    LiteFSMState mCurrent;
    string mNext;
    bool mPending;

    public void Add(string stateName, Action<LiteFSMState> onEnter, Action<LiteFSMState> onUpdate, Action<LiteFSMState> onExit)
    {
        mStates[stateName] = new LiteFSMState(stateName, onEnter, onUpdate, onExit);
    }

    // Asks for a change (the same state is entered again), applied by the next Update; the last ask wins.
    public string nextState
    {
        get { return mPending ? mNext : mCurrent?.name; }
        set
        {
            mNext = value;
            mPending = true;
        }
    }

    // Applies a pending change (exit old, enter new with TickTime 0), then runs the state's update with TickTime
    // grown by deltaTime. When the exit or enter asked for another change, the update waits: that change is
    // applied by the next Update first (an enter that moves on at once, as MonsterBomber's attack does, is not
    // overruled by the update of the state it leaves).
    public void Update(float deltaTime)
    {
        if (mPending)
        {
            mPending = false;
            string next = mNext;
            LiteFSMState old = mCurrent;
            mCurrent = null;
            old?.onExit?.Invoke(old);
            if (next != null && mStates.TryGetValue(next, out LiteFSMState state))
            {
                mCurrent = state;
                state.TickTime = 0f;
                state.onEnter?.Invoke(state);
            }
            if (mPending) return;
        }
        if (mCurrent == null) return;
        mCurrent.TickTime += deltaTime;
        mCurrent.onUpdate?.Invoke(mCurrent);
    }
}
