// Stand-in for FinalIK (RootMotion.FinalIK): AimIK and LookAtIK components whose solver holds the target and
// weight the game sets. AimIK solves after every LateUpdate: from the pose its chain had when the aim transform
// was set, it turns the chain (the aim transform's parents below the AimIK's object, else the aim transform
// itself) so the aim transform's forward points at IKPosition, blended by IKPositionWeight. LookAtIK solves
// nothing.
using System.Collections.Generic;
using UnityEngine;

namespace RootMotion.FinalIK
{
    public abstract class IKSolver
    {
        public Vector3 IKPosition;
        public float IKPositionWeight = 1f;
    }

    public class IKSolverAim : IKSolver
    {
        // The aiming transform.
        public Transform transform;

        Transform mChainOf;
        readonly List<Transform> mBones = new List<Transform>();
        readonly List<Quaternion> mPose = new List<Quaternion>();

        internal void Solve(Transform root)
        {
            if (!ReferenceEquals(transform, mChainOf))
            {
                mChainOf = transform;
                mBones.Clear();
                mPose.Clear();
                for (Transform bone = transform ? transform.parent : null; bone && bone != root; bone = bone.parent) mBones.Add(bone);
                if (transform && mBones.Count == 0) mBones.Add(transform);
                foreach (Transform bone in mBones) mPose.Add(bone.localRotation);
            }
            if (!transform) return;

            for (int i = 0; i < mBones.Count; i++) mBones[i].localRotation = mPose[i];
            if (IKPositionWeight <= 0f) return;
            // A few passes, as the aim transform moves when a bone above it turns.
            for (int pass = 0; pass < 4; pass++)
            {
                foreach (Transform bone in mBones)
                {
                    bone.rotation = Quaternion.FromToRotation(transform.forward, IKPosition - transform.position) * bone.rotation;
                }
            }
            for (int i = 0; i < mBones.Count; i++) mBones[i].localRotation = Quaternion.Slerp(mPose[i], mBones[i].localRotation, IKPositionWeight);
        }
    }

    public class IKSolverLookAt : IKSolver
    {
    }

    public class AimIK : MonoBehaviour, ILateTicked
    {
        public IKSolverAim solver = new IKSolverAim();

        void ILateTicked.LateTick()
        {
            solver.Solve(transform);
        }
    }

    public class LookAtIK : MonoBehaviour
    {
        public IKSolverLookAt solver = new IKSolverLookAt();
    }
}
