/*
 * Stand-in for the KiloWatt animation library's clips (outside code, not to be had). A clip keeps
 * its name and length; AnimationInstance plays it in real time, AnimationBlender advances the clips
 * a model is playing and moves from one to the next.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace KiloWatt.Animation.Animation
{
    /// <summary>
    /// One clip: its name and its length in seconds.
    /// </summary>
    public class Animation
    {
        public string Name { get; set; }

        public float Duration { get; set; }
    }

    /// <summary>
    /// The clips of a model, in the order of its file; a model's Tag holds it as "AnimationSet".
    /// </summary>
    public class AnimationSet
    {
        public List<Animation> Animations { get; } = new List<Animation>();

        [ContentSerializerIgnore]
        public int NumAnimations
        {
            get { return Animations.Count; }
        }
    }

    public delegate void AnimationInstanceNotify(AnimationInstance sender);

    public interface IAnimationInstance
    {
        void Advance(float seconds);
    }

    public interface IBlendedAnimation
    {
        void Advance(float seconds);
    }

    /// <summary>
    /// A clip being played. Time stays within 0..Duration: it wraps when it runs past the end, and
    /// EndReached fires at each wrap.
    /// </summary>
    public class AnimationInstance : IAnimationInstance
    {
        readonly Animation animation;
        float time;

        public event AnimationInstanceNotify EndReached;

        public AnimationInstance(Animation animation)
        {
            this.animation = animation;
            Speed = 1;
        }

        public float Speed { get; set; }

        public float Duration
        {
            get { return animation.Duration; }
        }

        public float LastFrameTime
        {
            get { return animation.Duration; }
        }

        public float Time
        {
            get { return time; }
            set { time = Duration > 0 && value > Duration ? value % Duration : Math.Max(value, 0); }
        }

        public void Advance(float seconds)
        {
            time += seconds * Speed;
            if (Duration > 0 && time > Duration)
            {
                time %= Duration;
                if (EndReached != null)
                    EndReached(this);
            }
        }
    }

    /// <summary>
    /// Plays one clip. A transition moves it on to the new clip: the clip faded out holds its pose
    /// and no longer plays, so only the playing clip reaches its end.
    /// </summary>
    public class AnimationBlender
    {
        IBlendedAnimation to;

        public AnimationBlender(Model model, string name)
        {
        }

        class BlendedAnimation : IBlendedAnimation
        {
            readonly IAnimationInstance instance;

            public BlendedAnimation(IAnimationInstance instance)
            {
                this.instance = instance;
            }

            public void Advance(float seconds)
            {
                instance.Advance(seconds);
            }
        }

        public static IBlendedAnimation CreateBlendedAnimation(IAnimationInstance instance)
        {
            return new BlendedAnimation(instance);
        }

        public void TransitionAnimations(IBlendedAnimation from, IBlendedAnimation to, float seconds)
        {
            this.to = to;
        }

        public void Reset()
        {
            to = null;
        }

        public void Advance(float seconds)
        {
            if (to != null)
            {
                to.Advance(seconds);
            }
        }
    }
}
