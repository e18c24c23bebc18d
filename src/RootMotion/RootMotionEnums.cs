/*
 * Serializable enums that name an axis, the four biped limb chains and the nine full-body effector
 * points.
 */
using System;

namespace RootMotion
{
    [Serializable]
    public enum Axis
    {
        X,
        Y,
        Z,
    }
}

namespace RootMotion.FinalIK
{
    [Serializable]
    public enum FullBodyBipedChain
    {
        LeftArm,
        RightArm,
        LeftLeg,
        RightLeg,
    }

    [Serializable]
    public enum FullBodyBipedEffector
    {
        Body,
        LeftShoulder,
        RightShoulder,
        LeftThigh,
        RightThigh,
        LeftHand,
        RightHand,
        LeftFoot,
        RightFoot,
    }
}
