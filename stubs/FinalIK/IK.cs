// Stand-in for FinalIK (RootMotion.FinalIK): AimIK and LookAtIK components whose solver holds the target and
// weight the game sets; no bones are solved.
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
    }

    public class IKSolverLookAt : IKSolver
    {
    }

    public class AimIK : MonoBehaviour
    {
        public IKSolverAim solver = new IKSolverAim();
    }

    public class LookAtIK : MonoBehaviour
    {
        public IKSolverLookAt solver = new IKSolverLookAt();
    }
}
