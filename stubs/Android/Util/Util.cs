// Stand-in of Android.Util.
namespace Android.Util
{
    public interface IAttributeSet { }
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }

    public static class Log
    {
        public static int Debug(string tag, string msg) { System.Diagnostics.Debug.WriteLine(tag + ": " + msg); return 0; }
        public static int Debug(string tag, string format, params object[] args) => Debug(tag, string.Format(format, args));
        /// <summary>
        /// Every level writes the same "tag: message" line to debug output.
        /// </summary>
        public static int Info(string tag, string msg) => Debug(tag, msg);
        public static int Error(string tag, string msg) => Debug(tag, msg);
    }
}
