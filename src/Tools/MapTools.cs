/*
 * Declares MapTools in the Tools namespace; the class has no members.
 */
using Android.Runtime;
using Android.Support.V4.Content;
using Android;
using Android.Content.PM;

namespace Tools
{
    class MapTools
    {
    }
}
