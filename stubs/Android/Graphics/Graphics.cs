// Stand-in of Android.Graphics: colours, bitmaps (kept as their encoded bytes and size) and a
// Canvas that draws nothing.
using System;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb) { ToArgb = argb; }
        public int ToArgb { get; }
        public static Color Transparent => new Color(0);
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        /// <summary>
        /// Unlike Android, which needs a leading # for hex and also accepts colour names, this stub
        /// strips any # and reads hex only.
        /// </summary>
        public static Color ParseColor(string text) => new Color(unchecked((int)Convert.ToUInt32(text.TrimStart('#').PadLeft(8, 'F'), 16)));
        public static implicit operator int(Color c) => c.ToArgb;
    }

    public class Bitmap : Java.Lang.Object
    {
        public Bitmap(byte[] data, int width, int height) { Data = data; Width = width; Height = height; }
        public byte[] Data { get; }
        public int Width { get; }
        public int Height { get; }

        /// <summary>Writes the image's encoded bytes (the stand-in keeps a bitmap as its encoding).</summary>
        public bool Compress(CompressFormat format, int quality, System.IO.Stream stream) { stream.Write(Data, 0, Data.Length); return true; }

        public class CompressFormat : Java.Lang.Object
        {
            public static CompressFormat Png { get; } = new CompressFormat();
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;
        /// <summary>
        /// SetBounds keeps nothing and Draw paints nothing here, while Android stores the bounds
        /// and draws within them.
        /// </summary>
        public void SetBounds(int left, int top, int right, int bottom) { }
        public virtual void Draw(Canvas canvas) { }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
    }
    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
    }
}
