// Stand-in for the Spine runtime (skeletal animation), written for this project: a skeleton with
// no bones and an animation state whose animations are only names and durations.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Skeleton
    {
        public float ScaleX { get; set; } = 1f;

        /// <summary>
        /// Empty here, while the Spine runtime resets the bones and slots to the setup pose.
        /// </summary>
        public void SetToSetupPose() { }
    }

    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }

        public string Name { get; }
        public float Duration { get; }
    }

    public class EventData
    {
    }

    public class TrackEntry
    {
        internal int passes;

        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public int TrackIndex { get; internal set; }
        public float TrackTime { get; set; }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Complete;

        readonly Dictionary<int, TrackEntry> _tracks = new Dictionary<int, TrackEntry>();
        internal Func<float> duration = () => 0.5f;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // Any name is accepted here; the Spine runtime throws an ArgumentException for a name
            // missing from the skeleton data.
            TrackEntry e = new TrackEntry { Animation = new Animation(animationName, duration()), Loop = loop, TrackIndex = trackIndex };
            _tracks[trackIndex] = e;
            return e;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry e;
            return _tracks.TryGetValue(trackIndex, out e) ? e : null;
        }

        // Complete at each end of the animation: every pass of a loop, once otherwise.
        internal void Update(float dt)
        {
            foreach (TrackEntry e in new List<TrackEntry>(_tracks.Values))
            {
                if (!e.Loop && e.passes > 0) continue;
                float d = Math.Max(e.Animation.Duration, 0.001f);
                e.TrackTime += dt;
                while (_tracks[e.TrackIndex] == e && e.TrackTime >= d * (e.passes + 1) - 1e-4f)
                {
                    e.passes++;
                    Complete?.Invoke(e);
                    if (!e.Loop) break;
                }
            }
        }
    }
}
