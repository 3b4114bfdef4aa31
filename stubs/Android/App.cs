// Stand-in for Android.App of Mono.Android (not the real Android platform): the UI thread with its
// queue, the activity stack and lifecycle, dialogs, notifications and services. What Android would
// draw is printed as text lines to ActivityThread.Screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>The app's main thread: one queue of work, the activity stack and what is on screen.</summary>
    public static class ActivityThread
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly List<string> timeline = new List<string>();
        static readonly HashSet<int> screens = new HashSet<int>();
        static string lastScreen;
        static Thread thread;
        static int pending;

        public static Assembly App { get; private set; }
        public static string ResourcesFolder { get; private set; }
        public static string PackageName { get; private set; }
        public static TextWriter Screen = Console.Out;
        /// <summary>Renders what the screen shows; kept after each piece of UI work that changes it.</summary>
        public static Func<string> Snapshot;
        public static readonly List<Activity> Stack = new List<Activity>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();
        public static readonly List<Notification> Notifications = new List<Notification>();

        /// <summary>Installs the app: its resources and manifest.</summary>
        public static void Load(Assembly app)
        {
            App = app;
            var folder = Path.GetDirectoryName(new Uri(app.CodeBase).LocalPath);
            ResourcesFolder = Path.Combine(folder, "Resources");
            PackageName = (string)XElement.Load(Path.Combine(folder, "Properties", "AndroidManifest.xml")).Attribute("package");
        }

        /// <summary>Installs the app and launches the activity marked MainLauncher.</summary>
        public static void Start(Assembly app)
        {
            Load(app);
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
            var main = app.GetTypes().First(t => t.GetCustomAttributes<ActivityAttribute>().Any(a => a.MainLauncher));
            Post(() => Launch(new Intent(Application.Context, main)));
        }

        static void Loop()
        {
            foreach (var work in queue.GetConsumingEnumerable())
            {
                // Here an exception from queued work is printed and the loop moves on to the next
                // item. On Android, an uncaught exception on the main thread ends the app.
                try { work(); }
                catch (Exception e) { Print("[crash] " + e); }
                finally
                {
                    TakeSnapshot();
                    Interlocked.Decrement(ref pending);
                }
            }
        }

        public static bool IsUiThread { get { return Thread.CurrentThread == thread; } }

        public static void Post(Action work)
        {
            Interlocked.Increment(ref pending);
            queue.Add(work);
        }

        /// <summary>Runs the work on the UI thread and waits for it; its exception is thrown here.</summary>
        public static void Invoke(Action work)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { work(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null)
                throw error;
        }

        /// <summary>Counts work done off the UI thread that WaitIdle waits for.</summary>
        internal static void Busy(int change) { Interlocked.Add(ref pending, change); }

        /// <summary>Waits until the UI thread and the services have nothing left to do.</summary>
        public static void WaitIdle()
        {
            while (Volatile.Read(ref pending) > 0)
                Thread.Sleep(10);
        }

        public static void Print(string line)
        {
            lock (timeline)
            {
                timeline.Add(line);
                Screen.WriteLine(line);
                Screen.Flush();
            }
        }

        static void TakeSnapshot()
        {
            var screen = Snapshot?.Invoke();
            lock (timeline)
                if (screen != null && screen != lastScreen)
                {
                    screens.Add(timeline.Count);
                    timeline.Add(lastScreen = screen);
                }
        }

        /// <summary>What was printed and shown, in order.</summary>
        public static int TimelineCount { get { lock (timeline) return timeline.Count; } }

        /// <summary>
        /// The first entry that holds the text: a line printed from that index on, or a screen
        /// shown from the screen index on (or the screen shown now); else -1.
        /// </summary>
        public static int Find(int index, int screenIndex, string text, out bool shown)
        {
            lock (timeline)
            {
                for (int i = index; i < timeline.Count; i++)
                    if ((shown = screens.Contains(i)) ? i >= screenIndex && timeline[i].Contains(text) : timeline[i].Contains(text))
                        return i;
                shown = true;
                return lastScreen != null && lastScreen.Contains(text) ? timeline.Count - 1 : -1;
            }
        }

        public static Activity Top { get { return Stack.LastOrDefault(); } }

        internal static void Launch(Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            Top?.Pause();
            Stack.Add(activity);
            activity.PerformCreate();
            if (!activity.IsFinishing)
                Resume();
        }

        internal static void Remove(Activity activity)
        {
            if (!Stack.Remove(activity))
                return;
            activity.Pause();
            Dialogs.RemoveAll(d => d.Owner == activity);
            activity.PerformDestroy();
            if (Stack.Count == 0)
                Print("[activity] (none)");
            else
                Post(Resume);
        }

        /// <summary>Resumes the top activity, unless it already is (an activity started right after a finish is).</summary>
        static void Resume()
        {
            var top = Top;
            if (top == null || top.Resumed)
                return;
            top.PerformResume();
            Print("[activity] " + top.GetType().Name);
        }

        /// <summary>The receivers whose [IntentFilter] takes the intent's action and categories.</summary>
        public static IEnumerable<Type> FindReceivers(Intent intent)
        {
            return App.GetTypes().Where(t => t.GetCustomAttribute<BroadcastReceiverAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)
                    && intent.Categories.All(c => f.Categories != null && f.Categories.Contains(c))));
        }
    }

    public class Application : Context
    {
        public static readonly Context Context = new Application();
    }

    public class Activity : Context
    {
        readonly Dictionary<int, Dialog> managedDialogs = new Dictionary<int, Dialog>();
        bool layoutDone;

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public bool IsFinishing { get; private set; }
        public View Content { get; private set; }
        internal bool Resumed { get; private set; }

        public LayoutInflater LayoutInflater { get { return new LayoutInflater(this); } }
        public MenuInflater MenuInflater { get { return new MenuInflater(); } }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        protected virtual Dialog OnCreateDialog(int id) { return null; }
        public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
        public virtual void OnBackPressed() { Finish(); }

        internal void PerformCreate()
        {
            Title = GetType().GetCustomAttribute<ActivityAttribute>()?.Label;
            OnCreate(null);
        }

        internal void PerformResume()
        {
            OnResume();
            Resumed = true;
            if (!layoutDone)
            {
                layoutDone = true;
                ActivityThread.Post(() => Content?.Layout());
            }
        }

        internal void Pause()
        {
            if (!Resumed)
                return;
            Resumed = false;
            OnPause();
        }

        internal void PerformDestroy() { OnDestroy(); }

        public void SetContentView(int layoutResID) { Content = LayoutInflater.Inflate(layoutResID, null); }

        public T FindViewById<T>(int id) where T : View { return Content?.FindViewById<T>(id); }

        public void RunOnUiThread(Action action)
        {
            if (ActivityThread.IsUiThread)
                action();
            else
                ActivityThread.Post(action);
        }

        public void Finish()
        {
            IsFinishing = true;
            ActivityThread.Post(() => ActivityThread.Remove(this));
        }

        /// <summary>Creates the dialog through OnCreateDialog the first time an id is shown and keeps it.</summary>
        public void ShowDialog(int id)
        {
            Dialog dialog;
            if (!managedDialogs.TryGetValue(id, out dialog))
                managedDialogs[id] = dialog = OnCreateDialog(id);
            dialog?.Show();
        }
    }

    public abstract class Service : Context
    {
        internal abstract void Start(Intent intent);
    }

    /// <summary>Handles each intent on a worker thread, one at a time, in the order they came.</summary>
    public abstract class IntentService : Service
    {
        /// <summary>
        /// One lock and one task chain are shared by every IntentService subclass, so intents for
        /// different services also wait on each other. On Android, each service instance has its
        /// own worker thread.
        /// </summary>
        static readonly object worker = new object();
        static Task last = Task.CompletedTask;

        protected abstract void OnHandleIntent(Intent intent);

        internal override void Start(Intent intent)
        {
            ActivityThread.Busy(1);
            lock (worker)
                last = last.ContinueWith(t =>
                {
                    try { OnHandleIntent(intent); }
                    catch (Exception e) { ActivityThread.Print("[crash] " + e); }
                    finally { ActivityThread.Busy(-1); }
                });
        }
    }

    public class Dialog : Java.Lang.Object
    {
        protected Dialog(Context context) { Owner = context; }

        public Context Owner { get; private set; }

        protected virtual string Describe() { return ""; }

        public void Show()
        {
            if (ActivityThread.Dialogs.Contains(this))
                return;
            ActivityThread.Dialogs.Add(this);
            ActivityThread.Print("[dialog] " + Describe());
        }

        public void Dismiss() { ActivityThread.Dialogs.Remove(this); }

        public override string ToString() { return Describe(); }
    }

    public class AlertDialog : Dialog
    {
        readonly Builder builder;

        AlertDialog(Builder builder) : base(builder.Context) { this.builder = builder; }

        protected override string Describe()
        {
            return builder.Message + string.Concat(builder.Buttons.Select(b => " [" + b.Key + "]"));
        }

        /// <summary>Presses the button with that text and closes the dialog.</summary>
        public bool Press(string text)
        {
            var button = builder.Buttons.FirstOrDefault(b => b.Key == text);
            if (button.Key == null)
                return false;
            Dismiss();
            button.Value?.Invoke(this, new DialogClickEventArgs(builder.Buttons.IndexOf(button) == 0 ? -1 : -2));
            return true;
        }

        public class Builder
        {
            internal readonly Context Context;
            internal string Message;
            internal readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> Buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

            public Builder(Context context) { Context = context; }

            public Builder SetMessage(string message) { Message = message; return this; }

            /// <summary>
            /// The argument is ignored here. On Android, it decides whether back or a touch outside
            /// the dialog can cancel it.
            /// </summary>
            public Builder SetCancelable(bool cancelable) { return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                Buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                // Negative buttons go into the same list as positive ones. So Press reports -1 for
                // whichever button was added first and -2 for any other, and setting a button
                // twice keeps both. On Android, each kind has one slot that is replaced when set
                // again, and its own fixed value (-1 positive, -2 negative).
                return SetPositiveButton(text, handler);
            }

            public AlertDialog Create() { return new AlertDialog(this); }
        }
    }

    public class DatePickerDialog : Dialog
    {
        readonly EventHandler<DateSetEventArgs> callBack;
        readonly DateTime date;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            this.callBack = callBack;
            date = new DateTime(year, monthOfYear + 1, dayOfMonth);
        }

        protected override string Describe() { return "date " + date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + " [date dd/MM/yyyy]"; }

        /// <summary>The user sets the picker to that day and confirms it.</summary>
        public void SetDate(DateTime day)
        {
            Dismiss();
            callBack?.Invoke(this, new DateSetEventArgs(day));
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date) { Date = date; }

            public DateTime Date { get; private set; }
        }
    }

    public class Notification
    {
        internal string Title, Text;
        internal PendingIntent ContentIntent;
        internal bool AutoCancel;

        public class Builder
        {
            readonly Notification notification = new Notification();
            readonly Context context;

            public Builder(Context context) { this.context = context; }

            public Builder SetContentTitle(string title) { notification.Title = title; return this; }

            public Builder SetContentText(string text) { notification.Text = text; return this; }

            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }

            /// <summary>
            /// This only looks the drawable up, which throws for a missing file. The icon is not
            /// kept on the notification as Android keeps it.
            /// </summary>
            public Builder SetSmallIcon(int icon) { context.Resources.GetDrawable(icon); return this; }

            /// <summary>
            /// The bitmap is ignored here, while Android keeps it as the notification's large icon.
            /// </summary>
            public Builder SetLargeIcon(Graphics.Bitmap icon) { return this; }

            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }

            public Notification Notification { get { return notification; } }
        }

        /// <summary>The user taps the notification: its intent is sent and, with auto-cancel, it goes away.</summary>
        public void Tap()
        {
            if (AutoCancel)
                lock (ActivityThread.Notifications) ActivityThread.Notifications.Remove(this);
            ContentIntent?.Send();
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// The id is ignored, so each call adds another entry. Android replaces a shown
        /// notification that has the same id.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            lock (ActivityThread.Notifications) ActivityThread.Notifications.Add(notification);
            ActivityThread.Print("[notification] " + notification.Title + ": " + notification.Text);
        }
    }

    [Flags]
    public enum PendingIntentFlags { UpdateCurrent = 134217728 }

    public class PendingIntent : Java.Lang.Object
    {
        static readonly Dictionary<Tuple<int, Type>, PendingIntent> kept = new Dictionary<Tuple<int, Type>, PendingIntent>();
        readonly Context context;
        Intent intent;

        PendingIntent(Context context, Intent intent) { this.context = context; this.intent = intent; }

        /// <summary>
        /// As on Android, one pending intent is kept per request code and activity: asking again
        /// gives the kept one, with its old extras unless UpdateCurrent replaces them.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (kept)
            {
                PendingIntent pending;
                var key = Tuple.Create(requestCode, intent.Component);
                if (!kept.TryGetValue(key, out pending))
                    kept[key] = pending = new PendingIntent(context, intent);
                else if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                    pending.intent = intent;
                return pending;
            }
        }

        internal void Send() { context.StartActivity(intent); }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }

        public string[] Actions { get; private set; }
        public string[] Categories { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class PermissionAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class UsesPermissionAttribute : Attribute
    {
        public string Name { get; set; }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { NewTask = 268435456 }
}
