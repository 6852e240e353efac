// Stand-in of Android.Graphics' drawing types: BitmapFactory (reads a PNG's or JPEG's size from
// its bytes), a Canvas that draws nothing, and Paint.
using System;
using System.IO;
using Android.Runtime;

namespace Android.Graphics
{
    public static class BitmapFactory
    {
        /// <summary>A bitmap of the encoded image, or null when the bytes are no PNG or JPEG (as Android returns).</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            if (data == null || offset < 0 || length <= 0 || offset + length > data.Length) return null;
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            var size = PngSize(bytes) ?? JpegSize(bytes);
            return size is (int w, int h) ? new Bitmap(bytes, w, h) : null;
        }

        /// <summary>The app's drawable image resource, or null when the image is not in the app's files.</summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            using var stream = AppResources.Raw("drawable/" + AppResources.Name("Drawable", id) + ".png");
            if (stream == null) return null;
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            return DecodeByteArray(bytes.ToArray(), 0, (int)bytes.Length);
        }

        static int Int(byte[] b, int i, int n) { int v = 0; for (int k = 0; k < n; k++) v = v << 8 | b[i + k]; return v; }

        static (int, int)? PngSize(byte[] b) =>
            b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G' ? (Int(b, 16, 4), Int(b, 20, 4)) : null;

        static (int, int)? JpegSize(byte[] b)
        {
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return null;
            for (int i = 2; i + 9 < b.Length;)
            {
                if (b[i] != 0xFF) return null;
                int marker = b[i + 1];
                if (marker == 0xFF) { i++; continue; }
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    return (Int(b, i + 7, 2), Int(b, i + 5, 2));
                i += 2 + Int(b, i + 2, 2);
            }
            return null;
        }
    }

    public class Canvas : Java.Lang.Object
    {
        public int Save() => 1;
        public void Translate(float dx, float dy) { }
        public void Scale(float sx, float sy) { }
        public void DrawRect(float left, float top, float right, float bottom, Paint paint) { }
        public void DrawText(string text, float x, float y, Paint paint) { }
    }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }
        public float TextSize { get; set; }
    }
}
