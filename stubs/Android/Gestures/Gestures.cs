// Stand-in of Android.Views.ScaleGestureDetector: a pinch (two pointers) scales by the change of
// the distance between them; one-finger touches make no gesture.
using System;
using Android.Content;

namespace Android.Views
{
    public class ScaleGestureDetector : Java.Lang.Object
    {
        readonly IOnScaleGestureListener listener;
        float span;
        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener) { this.listener = listener; }

        public bool IsInProgress { get; private set; }
        public float ScaleFactor { get; private set; } = 1;

        public bool OnTouchEvent(MotionEvent e)
        {
            var action = e.ActionMasked;
            if (e.PointerCount < 2 || action == MotionEventActions.Up || action == MotionEventActions.Cancel || action == MotionEventActions.PointerUp)
            {
                if (IsInProgress) listener.OnScaleEnd(this);
                IsInProgress = false;
                return true;
            }
            // The span uses only the first two pointers; Android's uses every pointer's distance
            // from their common focal point.
            var now = (float)Math.Sqrt(Math.Pow(e.GetX(1) - e.GetX(0), 2) + Math.Pow(e.GetY(1) - e.GetY(0), 2));
            if (!IsInProgress) { span = now; ScaleFactor = 1; IsInProgress = listener.OnScaleBegin(this); }
            else if (span > 0) { ScaleFactor = now / span; if (listener.OnScale(this)) span = now; }
            return true;
        }

        public interface IOnScaleGestureListener
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }

        public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
        {
            public virtual bool OnScale(ScaleGestureDetector detector) => false;
            public virtual bool OnScaleBegin(ScaleGestureDetector detector) => true;
            public virtual void OnScaleEnd(ScaleGestureDetector detector) { }
        }
    }
}
