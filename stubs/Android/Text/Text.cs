// Stand-in of Android.Text.
using System;

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text) { Text = text; }
        /// <summary>
        /// Holds only the text, without Android's Start, BeforeCount and AfterCount.
        /// </summary>
        public System.Collections.Generic.IEnumerable<char> Text { get; }
    }
}
