/*
 * Root of a node tree. Play starts the trigger and its direct children and makes it the runtime's
 * active trigger, so Runtime.Update then drives the tree every frame. The trigger completes once
 * every descendant is completed or cleared.
 */
using System;
using UnityEngine;

namespace BehaviorWorkflow
{
    public class Trigger : Node
    {
        [HideInInspector]
        public Trigger next;
        public Action<Trigger> onExit;
        public void Play()
        {
            ProcessEnter();
            Runtime.instance.active = this;
        }
        protected override void OnSetup()           {}
        protected override void OnEnter()           {}
        protected override bool OnUpdate(float deltaTime) => IsAllChildrenCompleted();
        protected override void OnPause()           {}
        protected override void OnResume()          {}
        protected override void OnExit()
        {
            // The trigger is already completed at this point, so Clear only clears its remaining
            // children before onExit is raised.
            Clear();
            onExit?.Invoke(this);
        }
        protected override void OnClear() {}
    }
}
