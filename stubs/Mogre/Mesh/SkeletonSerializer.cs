// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>
    /// Reads a .skeleton file into a Skeleton: bones (name, handle, position, orientation, scale),
    /// their parents, and animations with one node track per bone. Chunks as in ChunkReader. An
    /// empty file (a blank placeholder) gives a skeleton without bones.
    /// </summary>
    internal class SkeletonSerializer
    {
        private const ushort SKELETON_BONE = 0x2000;
        private const ushort SKELETON_BONE_PARENT = 0x3000;
        private const ushort SKELETON_ANIMATION = 0x4000;
        private const ushort SKELETON_ANIMATION_BASEINFO = 0x4010;
        private const ushort SKELETON_ANIMATION_TRACK = 0x4100;
        private const ushort SKELETON_ANIMATION_TRACK_KEYFRAME = 0x4110;

        private ChunkReader mReader;
        private readonly Dictionary<ushort, Bone> mBones = new Dictionary<ushort, Bone>();

        internal void ImportSkeleton(DataStreamPtr stream, Skeleton dest)
        {
            if (stream.Size == 0) return;
            mReader = new ChunkReader(stream.Stream);
            mReader.ReadHeader("SkeletonSerializer::importSkeleton");
            ushort id;
            long end;
            while (mReader.NextChunk(out id, out end))
            {
                if (id == SKELETON_BONE)
                {
                    string name = mReader.ReadString();
                    ushort handle = mReader.ReadUShort();
                    Bone bone = dest.CreateBone(name, handle);
                    bone.Position = mReader.ReadVector3();
                    bone.Orientation = mReader.ReadQuaternion();
                    // The scale is there only when the chunk is long enough for it.
                    if (mReader.Position + 12 <= end) bone.SetScale(mReader.ReadVector3());
                    bone.SetInitialState();
                    mBones[handle] = bone;
                }
                else if (id == SKELETON_BONE_PARENT)
                {
                    Bone child = GetBone(mReader.ReadUShort());
                    GetBone(mReader.ReadUShort()).AddChild(child);
                }
                else if (id == SKELETON_ANIMATION)
                {
                    ReadAnimation(dest);
                    continue;
                }
                // Other chunks, links to other skeletons' animations among them, are passed over,
                // while Ogre's reader adds such links to the skeleton.
                mReader.Skip(end);
            }
        }

        private Bone GetBone(ushort handle)
        {
            Bone bone;
            if (!mBones.TryGetValue(handle, out bone))
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_ITEM_NOT_FOUND, "Bone with handle " + handle + " not found.", "Skeleton::getBone");
            return bone;
        }

        private void ReadAnimation(Skeleton skel)
        {
            Animation anim = skel.CreateAnimation(mReader.ReadString(), mReader.ReadFloat());
            ushort id;
            long end;
            while (mReader.NextChunk(out id, out end, SKELETON_ANIMATION_BASEINFO, SKELETON_ANIMATION_TRACK))
            {
                if (id == SKELETON_ANIMATION_BASEINFO)
                {
                    // The base info is skipped, so the animation gets no base key frame, which
                    // Ogre's reader sets from it.
                    mReader.Skip(end);
                    continue;
                }
                ushort handle = mReader.ReadUShort();
                NodeAnimationTrack track = anim.CreateNodeTrack(handle, GetBone(handle));
                while (mReader.NextChunk(out id, out end, SKELETON_ANIMATION_TRACK_KEYFRAME))
                {
                    TransformKeyFrame kf = track.CreateNodeKeyFrame(mReader.ReadFloat());
                    kf.Rotation = mReader.ReadQuaternion();
                    kf.Translate = mReader.ReadVector3();
                    if (mReader.Position + 12 <= end) kf.Scale = mReader.ReadVector3();
                    mReader.Skip(end);
                }
            }
        }
    }
}
