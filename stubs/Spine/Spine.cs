// Stand-in for the Spine runtime (namespace Spine): keeps each track's animation and time, the time scale and the skin; draws nothing.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string Name { get; }
        // No skeleton data here: every animation lasts a nominal second.
        public float Duration => 1f;
        public Animation(string name) { Name = name; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; internal set; }
        public float TrackTime { get; set; }
        public float AnimationEnd => Animation.Duration;
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public float TimeScale { get; set; } = 1f;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
            tracks[trackIndex] = new TrackEntry { Animation = new Animation(animationName), Loop = loop };

        public void ClearTrack(int trackIndex) => tracks.Remove(trackIndex);

        public TrackEntry GetCurrent(int trackIndex) => tracks.TryGetValue(trackIndex, out TrackEntry e) ? e : null;

        // Advances every track by delta scaled by TimeScale.
        public void Update(float delta)
        {
            foreach (TrackEntry e in tracks.Values) e.TrackTime += delta * TimeScale;
        }
    }

    public class Skin
    {
        public string Name { get; }
        public Skin(string name) { Name = name; }
    }

    public class Skeleton
    {
        // Null while the default skin is active.
        public Skin Skin { get; private set; }

        public Skeleton(string initialSkinName)
        {
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") Skin = new Skin(initialSkinName);
        }

        public void SetSkin(string skinName) => Skin = new Skin(skinName);

        // There are no bones or slots to put back.
        public void SetToSetupPose() { }
    }
}
