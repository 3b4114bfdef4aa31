// Stand-in for Android.Content of Mono.Android (not the real Android platform): contexts, intents,
// broadcasts, services and shared preferences, as the app and stubs/Gcm.Client use them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.OS;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string LocationService = "location";
        public const string NotificationService = "notification";

        public Context ApplicationContext { get { return Application.Context; } }

        public string PackageName { get { return ActivityThread.PackageName; } }

        public Res.Resources Resources { get { return Res.Resources.System; } }

        public string GetString(int resId) { return Resources.GetString(resId); }

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService: return new Net.ConnectivityManager();
                case LocationService: return new Locations.LocationManager();
                case NotificationService: return new NotificationManager();
                default: return null;
            }
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return SharedPreferences.Get(name);
        }

        public void StartActivity(Type type) { StartActivity(new Intent(this, type)); }

        public void StartActivity(Intent intent) { ActivityThread.Post(() => ActivityThread.Launch(intent)); }

        /// <summary>Delivers the intent on the UI thread to each receiver whose filters match it, as the manifest would.</summary>
        public void SendBroadcast(Intent intent)
        {
            foreach (var type in ActivityThread.FindReceivers(intent))
                ActivityThread.Post(() => ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(this, intent));
        }

        public void StartService(Intent intent)
        {
            // A new service object is made for each call and started on the calling thread.
            // Android keeps one running instance per service and calls it on the main thread.
            var service = (Service)Activator.CreateInstance(intent.Component);
            service.Start(intent);
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute
    {
        public string Permission { get; set; }
    }

    public class Intent : Java.Lang.Object
    {
        Bundle extras;

        public Intent() { }

        public Intent(string action) { Action = action; }

        public Intent(Context context, Type type) { Component = type; }

        public string Action { get; set; }

        public Type Component { get; private set; }

        public ICollection<string> Categories { get; } = new List<string>();

        public Bundle Extras { get { return extras; } }

        public Intent AddCategory(string category) { Categories.Add(category); return this; }

        /// <summary>
        /// The flags are ignored here. On Android, NewTask for one changes which task the activity
        /// starts in.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags) { return this; }

        public Intent PutExtra(string name, string value)
        {
            (extras = extras ?? new Bundle()).PutString(name, value);
            return this;
        }

        public Intent PutExtras(Bundle bundle)
        {
            if (bundle != null)
                foreach (var key in bundle.KeySet())
                    PutExtra(key, bundle.GetString(key));
            return this;
        }

        public string GetStringExtra(string name) { return extras == null ? null : extras.GetString(name); }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; private set; }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    /// <summary>Preferences kept per name in an XML file of the app's folder, as Android keeps them.</summary>
    class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        static readonly Dictionary<string, SharedPreferences> all = new Dictionary<string, SharedPreferences>();
        readonly string file;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        readonly Dictionary<string, string> edits = new Dictionary<string, string>();

        SharedPreferences(string name)
        {
            file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "shared_prefs", name + ".xml");
            if (File.Exists(file))
                foreach (var e in XElement.Load(file).Elements("string"))
                    values[(string)e.Attribute("name")] = e.Value;
        }

        public static SharedPreferences Get(string name)
        {
            lock (all)
            {
                SharedPreferences prefs;
                if (!all.TryGetValue(name, out prefs))
                    all[name] = prefs = new SharedPreferences(name);
                return prefs;
            }
        }

        public string GetString(string key, string defValue)
        {
            lock (this)
            {
                string value;
                return values.TryGetValue(key, out value) ? value : defValue;
            }
        }

        /// <summary>
        /// This returns the preferences object itself, so every editor shares one set of pending
        /// edits. Android hands out a separate editor each time.
        /// </summary>
        public ISharedPreferencesEditor Edit() { return this; }

        public ISharedPreferencesEditor PutString(string key, string value)
        {
            // A null value is stored as is and reads back as empty text after a reload. On
            // Android, putting null removes the key.
            lock (this) edits[key] = value;
            return this;
        }

        public bool Commit()
        {
            lock (this)
            {
                foreach (var e in edits)
                    values[e.Key] = e.Value;
                edits.Clear();
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                new XElement("map", values.Select(v => new XElement("string", new XAttribute("name", v.Key), v.Value))).Save(file);
            }
            // This returns true, or throws when the file can't be written. Android's commit
            // returns false on a failed write.
            return true;
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// The app's resources: ids by name through the app's Resource class, strings from
    /// Resources/values/Strings.xml and files from Resources/layout, menu and drawable.
    /// </summary>
    public class Resources
    {
        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }

        public static readonly Resources System = new Resources();
        readonly Dictionary<int, KeyValuePair<string, string>> names = new Dictionary<int, KeyValuePair<string, string>>();
        readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        bool loaded;

        void Load()
        {
            lock (this)
            {
                if (loaded)
                    return;
                foreach (var kind in ActivityThread.App.GetType(ActivityThread.App.GetName().Name + ".Resource").GetNestedTypes())
                    foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        names[(int)field.GetValue(null)] = new KeyValuePair<string, string>(kind.Name, field.Name);
                foreach (var e in XElement.Load(Path.Combine(ActivityThread.ResourcesFolder, "values", "Strings.xml")).Elements("string"))
                    strings[(string)e.Attribute("name")] = e.Value;
                loaded = true;
            }
        }

        KeyValuePair<string, string> Entry(int id)
        {
            Load();
            KeyValuePair<string, string> entry;
            if (!names.TryGetValue(id, out entry))
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            return entry;
        }

        public string GetResourceEntryName(int id) { return Entry(id).Value; }

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            Load();
            return names.Where(n => n.Value.Value == name && string.Equals(n.Value.Key, defType, StringComparison.OrdinalIgnoreCase)).Select(n => n.Key).FirstOrDefault();
        }

        /// <summary>A string resource's text; an id of type Id reads as "false", as on Android.</summary>
        public string GetString(int id)
        {
            var entry = Entry(id);
            if (entry.Key == "Id")
                return "false";
            string text;
            if (entry.Key != "String" || !strings.TryGetValue(entry.Value, out text))
                throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
            return text;
        }

        /// <summary>The file behind a layout, menu or drawable id.</summary>
        public string GetFile(int id)
        {
            var entry = Entry(id);
            var folder = entry.Key == "Menu" ? "menu" : entry.Key.ToLowerInvariant();
            var file = Directory.Exists(Path.Combine(ActivityThread.ResourcesFolder, folder))
                ? Directory.GetFiles(Path.Combine(ActivityThread.ResourcesFolder, folder), entry.Value + ".*").FirstOrDefault() : null;
            if (file == null)
                throw new NotFoundException(entry.Key + " resource " + entry.Value);
            return file;
        }

        public Graphics.Drawables.Drawable GetDrawable(int id)
        {
            return new Graphics.Drawables.Drawable(GetFile(id));
        }

        public int GetDimensionPixelSize(int id)
        {
            if (id != Android.Resource.Dimension.NotificationLargeIconHeight)
                throw new NotFoundException("Dimension resource ID #0x" + id.ToString("x"));
            // Only the notification large icon height is known, always 64 pixels. Android scales
            // it by the screen density and knows every dimension resource.
            return 64;
        }
    }
}
