// Stand-in of Android.Net.Uri.
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string text) => new Uri(text);
        /// <summary>
        /// Unlike Android, a non-file URI gives its whole text rather than its path part.
        /// </summary>
        public string Path => System.Uri.TryCreate(text, System.UriKind.Absolute, out var u) && u.IsFile ? u.LocalPath : text;
        public override string ToString() => text;
    }
}
