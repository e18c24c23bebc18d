/*
 * Keeps one runner object that passes the frame's delta time to the active trigger in each Update.
 * AddTrigger ignores duplicates and chains triggers in the order they are registered by setting
 * the previous last trigger's next field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorWorkflow
{
    public class Runtime : MonoBehaviour
    {

        private static Runtime _instance;
        private List<Trigger> mTriggers = new List<Trigger>();
        public Trigger active;
        /// <summary>
        /// When no runner exists, this creates a new GameObject; Awake on the added component
        /// stores it in _instance.
        /// </summary>
        public static Runtime instance => 
            _instance ?? new GameObject("__BehaviorWorkflowRuntime__").AddComponent<Runtime>();

        public Trigger mainTrigger
        {
            get
            {
                // This is null until a trigger is added, and after that it is the first trigger
                // registered.
                if (mTriggers.Count <= 0)
                 return null;
                return mTriggers[0];
            }
        }
            void Awake()
        {
            _instance = this;
        }
        void OnDestroy()
        {
            _instance = null;
        }
        void Update()
        {
            active?.ProcessUpdate(Time.deltaTime);
        }

        public void AddTrigger(Trigger trigger)
        {
            if (!mTriggers.Contains(trigger))
            {
                if (mTriggers.Count > 0)
                {
                    var last = mTriggers[mTriggers.Count - 1];
                    last.next = trigger;
                }
                mTriggers.Add(trigger);
            }
        }
    }
}
