// Stand-in of small Android platform types the app calls: Android.Util's Base64 and TypedValue,
// Android.Media's RingtoneManager and Android.Provider's MediaStore (reads the image file a Uri names).
using System;
using System.IO;
using Android.Content;
using Android.Graphics;

namespace Android.Util
{
    [Flags] public enum Base64Flags { Default = 0 }

    public static class Base64
    {
        public static byte[] Decode(string str, Base64Flags flags) => Convert.FromBase64String(str);
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, Android.Content.Res.DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            _ => value,
        };
    }
}

namespace Android.Media
{
    public enum RingtoneType { Ringtone = 1, Notification = 2 }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) =>
            Android.Net.Uri.Parse("content://settings/system/" + (type == RingtoneType.Notification ? "notification_sound" : "ringtone"));
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public static class Images
        {
            public static class Media
            {
                /// <summary>The image in the file the Uri names (as the picker's answer gives it).</summary>
                public static Bitmap GetBitmap(ContentResolver cr, Android.Net.Uri url)
                {
                    var bytes = File.ReadAllBytes(url.Path);
                    return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                }
            }
        }
    }
}
