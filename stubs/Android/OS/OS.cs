// Stand-in of Android.OS: Bundle and Environment.
namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public class Environment : Java.Lang.Object { }

}
