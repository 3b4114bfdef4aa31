// Stand-in for the rest of Mono.Android that the app calls (not the real Android platform):
// bundles, connectivity, location, logging, graphics, input types, the platform's own resource ids
// and the resource id manager.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;

namespace Android
{
    public class Resource
    {
        public class Layout
        {
            public const int SimpleSpinnerItem = 17367048;
        }

        public class Dimension
        {
            public const int NotificationLargeIconHeight = 17104902;
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void PutString(string key, string value) { values[key] = value; }

        public string GetString(string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        public ICollection<string> KeySet() { return values.Keys; }

        public Java.Lang.Object Get(string key) { return GetString(key); }
    }
}

namespace Android.Net
{
    public enum ConnectivityType { Mobile = 0, Wifi = 1 }

    /// <summary>Reports the device's Wi-Fi; the device has no mobile data.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public static volatile bool WifiConnected = true;

        public NetworkInfo GetNetworkInfo(ConnectivityType networkType)
        {
            if (networkType != ConnectivityType.Wifi)
                return null;
            return new NetworkInfo(WifiConnected ? NetworkInfo.State.Connected : NetworkInfo.State.Disconnected);
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public enum State { Connected, Disconnected }

        readonly State state;

        internal NetworkInfo(State state) { this.state = state; }

        public State GetState() { return state; }
    }
}

namespace Android.Locations
{
    /// <summary>The device's location settings: both providers are off.</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        public bool IsProviderEnabled(string provider) { return false; }
    }
}

namespace Android.Util
{
    public static class Log
    {
        static int Write(string level, string tag, string msg)
        {
            Console.Error.WriteLine(level + "/" + tag + ": " + msg);
            return 0;
        }

        public static int Verbose(string tag, string msg) { return Write("V", tag, msg); }
        public static int Info(string tag, string msg) { return Write("I", tag, msg); }
        public static int Warn(string tag, string msg) { return Write("W", tag, msg); }
        public static int Error(string tag, string msg) { return Write("E", tag, msg); }
    }
}

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (src == null)
                throw new NullReferenceException();
            // The sizes are ignored and a new empty bitmap comes back, not a scaled copy of the
            // source.
            return new Bitmap();
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Null when the resource is not a decodable picture, as on Android.</summary>
        public static Bitmap DecodeResource(Content.Res.Resources res, int id)
        {
            // Only file names ending in ".png" decode here. Android also decodes JPEG, GIF and
            // WebP resources, which give null in this stub.
            return res.GetFile(id).EndsWith(".png") ? new Bitmap() : null;
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal Drawable(string file) { File = file; }

        internal string File { get; private set; }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        DatetimeVariationDate = 16,
        TextVariationPassword = 128,
        NumberFlagDecimal = 8192,
    }
}

namespace Android.Text.Method
{
    /// <summary>How a password field is shown: one '*' a character.</summary>
    public static class PasswordTransformationMethod
    {
        public static string Transform(string text) { return new string('*', text.Length); }
    }
}

namespace Android.Media
{
    public enum Stream { Notification = 5 }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        static bool done;

        /// <summary>Calls the app's Resource.UpdateIdValues once, so libraries see the app's ids.</summary>
        public static void UpdateIdValues()
        {
            if (done)
                return;
            done = true;
            ActivityThread.App.GetType(ActivityThread.App.GetName().Name + ".Resource").GetMethod("UpdateIdValues").Invoke(null, null);
        }
    }
}
