// Stand-in of Android.Animation: an animator started here ends at once (on the UI thread's next
// turn, as a frame would) with its final value, raising Update and then AnimationEnd.
using System;
using Android.Runtime;

namespace Android.Animation
{
    public class Animator : Java.Lang.Object
    {
        public event EventHandler AnimationEnd;
        public void Start() => UiThread.Post(Finish);
        protected virtual void Finish() => AnimationEnd?.Invoke(this, EventArgs.Empty);
    }

    public class ValueAnimator : Animator
    {
        int[] values = { 0 };
        public event EventHandler<AnimatorUpdateEventArgs> Update;
        public Java.Lang.Object AnimatedValue { get; private set; }

        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator { values = values };

        protected override void Finish()
        {
            AnimatedValue = values[values.Length - 1];
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
            base.Finish();
        }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }
            public ValueAnimator Animation { get; }
        }
    }
}
