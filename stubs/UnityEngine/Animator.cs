// Stand-in for Unity's Animator (UnityEngine): no controller runs. Play/CrossFade set a layer's state at once
// (no transition); its normalizedTime grows by 1 a second; parameters and layer weights are only stored.
// Animation events (OnFireEvents) come from clips, so a test sends them itself.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float time;

        public int shortNameHash { get { return hash; } }
        public float normalizedTime { get { return time; } }

        public bool IsName(string name)
        {
            return Animator.StringToHash(name) == hash;
        }
    }

    public class Animator : Behaviour, ITicked
    {
        Dictionary<int, AnimatorStateInfo> mStates = new Dictionary<int, AnimatorStateInfo>();
        Dictionary<int, float> mParameters = new Dictionary<int, float>();
        Dictionary<int, float> mLayerWeights = new Dictionary<int, float>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // A stable 32-bit FNV-1a hash of the name's UTF-16 code units.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name)
            {
                h = (h ^ c) * 16777619;
            }
            return (int)h;
        }

        // Without a normalizedTime a state that is already playing goes on; with one it starts there.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int l = layer < 0 ? 0 : layer, h = StringToHash(stateName);
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (mStates.TryGetValue(l, out var current) && current.hash == h) return;
                normalizedTime = 0f;
            }
            mStates[l] = new AnimatorStateInfo { hash = h, time = normalizedTime };
        }

        // The fade is not blended: the state is entered at once.
        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            Play(stateName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            mStates.TryGetValue(layerIndex, out var info);
            return info;
        }

        // Never in transition, so there is no next state.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { mParameters[id] = value ? 1f : 0f; }
        public void SetFloat(int id, float value) { mParameters[id] = value; }
        public void SetInteger(int id, int value) { mParameters[id] = value; }
        // A trigger stays set: no transition consumes it.
        public void SetTrigger(string name) { mParameters[StringToHash(name)] = 1f; }

        public bool GetBool(string name) { return GetFloat(name) != 0f; }
        public float GetFloat(string name) { mParameters.TryGetValue(StringToHash(name), out float v); return v; }

        public void SetLayerWeight(int layerIndex, float weight) { mLayerWeights[layerIndex] = weight; }

        void ITicked.Tick(float deltaTime)
        {
            foreach (int layer in new List<int>(mStates.Keys))
            {
                var info = mStates[layer];
                info.time += deltaTime;
                mStates[layer] = info;
            }
        }
    }
}
