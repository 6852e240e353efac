// Stand-in of small Android.Views / Android.Views.InputMethods / Android.Content.PM / Android.Content.Res types.
using System;

namespace Android.Views
{
    [Flags] public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, Center = 17, CenterHorizontal = 1, CenterVertical = 16, Start = 8388611, End = 8388613 }
    public enum Keycode { Enter = 66 }
    public enum KeyEventActions { Down = 0, Up = 1 }
    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public class ContextThemeWrapper : Android.Content.ContextWrapper
    {
        /// <summary>
        /// The theme id is dropped, while Android applies that theme to the wrapped context.
        /// </summary>
        public ContextThemeWrapper(Android.Content.Context context, int themeResId) : base(context) { }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    [Flags] public enum PackageInfoFlags { MetaData = 128 }

    /// <summary>
    /// GetPackageInfo ignores the name and flags and fills only VersionName, while Android throws
    /// NameNotFoundException for an unknown package.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        /// <summary>The app's package, with its version from the app's assembly (the manifest's versionName).</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            new PackageInfo { VersionName = Android.Runtime.AppResources.ResourceClass.Assembly.GetName().Version.ToString(2) };
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new Resources();
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
    }
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// These values are fixed at a 1080×1920 screen of density 3, whatever the display.
        /// </summary>
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 3;
        public float ScaledDensity { get; set; } = 3;
    }
}

namespace Android
{
    /// <summary>The framework's own resource ids (values of android.R).</summary>
    public class Resource
    {
        public class Id { public const int Content = 0x01020002; public const int Home = 0x0102002c; }
        public class Layout { public const int SimpleSpinnerDropDownItem = 0x01090009; }
        public class Animation { public const int FadeIn = 0x010a0000; public const int FadeOut = 0x010a0001; }
        public class Style { public const int Theme = 0x01030005; }
    }
}
