// Stand-in for Unity's events (UnityEngine.Events): UnityAction, UnityEvent with runtime listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> mListeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { mListeners.Add(call); }

        // Calls the listeners in the order they were added.
        public void Invoke()
        {
            foreach (var call in mListeners.ToArray()) call();
        }
    }
}
