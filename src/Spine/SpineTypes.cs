/*
 * Spine runtime enums and interfaces: a blend mode, bone and slot index timelines, mix blend and
 * direction, path position, rotate and spacing modes, a texture loader with load and unload calls,
 * texture wraps and bone transform flags.
 */
using System;

namespace Spine
{
    public enum BlendMode
    {
        Normal = 0,
        Additive = 1,
        Multiply = 2,
        Screen = 3,
    }

    public interface IBoneTimeline
    {
        int BoneIndex { get; }
    }

    public interface IHasRendererObject
    {
        object RendererObject { get; set; }
    }

    public interface ISlotTimeline
    {
        int SlotIndex { get; }
    }

    /// <summary>
    /// Active shows whether an object that can be updated is currently taking part in updates.
    /// </summary>
    public interface IUpdatable
    {
        void Update();
        bool Active { get; }
    }

    public enum MixBlend
    {
        Setup = 0,
        First = 1,
        Replace = 2,
        Add = 3,
    }

    public enum MixDirection
    {
        In = 0,
        Out = 1,
    }

    public enum PositionMode
    {
        Fixed = 0,
        Percent = 1,
    }

    public enum RotateMode
    {
        Tangent = 0,
        Chain = 1,
        ChainScale = 2,
    }

    public enum SpacingMode
    {
        Length = 0,
        Fixed = 1,
        Percent = 2,
    }

    public interface TextureLoader
    {
        void Load(AtlasPage page, string path);
        void Unload(object texture);
    }

    public enum TextureWrap
    {
        MirroredRepeat = 0,
        ClampToEdge = 1,
        Repeat = 2,
    }

    [Flags]
    public enum TransformMode
    {
        Normal = 0,
        /// <summary>
        /// Because 7 is 1|2|4, OnlyTranslation holds the bits of NoRotationOrReflection (1) and of
        /// NoScaleOrReflection (6), and 6 in turn holds NoScale (2).
        /// </summary>
        OnlyTranslation = 7,
        NoRotationOrReflection = 1,
        NoScale = 2,
        NoScaleOrReflection = 6,
    }
}
