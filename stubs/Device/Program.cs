// Stands in for the phone (not a real device): loads the app, launches the activity marked
// MainLauncher=true, and takes typed commands, one a line, from standard input, printing the
// screen as text. The commands are listed in the README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Net;
using Android.Views;
using Android.Widget;

namespace Device
{
    public static class Program
    {
        static int mark, cursor;

        public static void Main(string[] args)
        {
            Console.InputEncoding = Console.OutputEncoding = new System.Text.UTF8Encoding(false);
            ActivityThread.Screen = Console.Out;
            ActivityThread.Snapshot = () => string.Join("\n", Screen());
            ActivityThread.Start(Assembly.Load("LorlaLio"));
            ActivityThread.WaitIdle();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0)
                    continue;
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + line.Trim());
                try
                {
                    Run(line.Trim().Split(new[] { ' ' }, 3));
                }
                catch (Exception e)
                {
                    ActivityThread.Print("[device] " + e.Message);
                }
            }
            Environment.Exit(0);
        }

        static void Run(string[] words)
        {
            if (words[0] == "wait")
            {
                Wait(string.Join(" ", words.Skip(1)));
                return;
            }
            mark = cursor = ActivityThread.TimelineCount;
            ActivityThread.Invoke(() => Command(words));
            ActivityThread.WaitIdle();
        }

        /// <summary>
        /// Waits until the text is printed or on screen since the last command, 30 s at most; a
        /// screen must come after the screen that the wait before it found, so that waits for
        /// screens in a row follow the order in which they were shown.
        /// </summary>
        static void Wait(string text)
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            int found;
            bool shown;
            while ((found = ActivityThread.Find(mark, cursor, text, out shown)) < 0)
            {
                if (DateTime.UtcNow > until)
                    throw new TimeoutException("timed out waiting for: " + text);
                Thread.Sleep(20);
            }
            if (shown)
                cursor = Math.Max(cursor, found + 1);
        }

        static Activity Top
        {
            get
            {
                if (ActivityThread.Top == null)
                    throw new InvalidOperationException("no activity on screen");
                return ActivityThread.Top;
            }
        }

        static T Find<T>(string name) where T : View
        {
            var id = Resources.System.GetIdentifier(name, "id", null);
            var view = id == 0 ? null : Top.FindViewById<View>(id);
            if (view == null)
                throw new InvalidOperationException("no view " + name + " on screen");
            if (view.Visibility != ViewStates.Visible || !view.Enabled)
                throw new InvalidOperationException(name + " is not visible or not enabled");
            return (T)view;
        }

        static Dialog OpenDialog
        {
            get
            {
                var dialog = ActivityThread.Dialogs.LastOrDefault(d => d.Owner == Top);
                if (dialog == null)
                    throw new InvalidOperationException("no dialog open");
                return dialog;
            }
        }

        static List<string> Screen()
        {
            var lines = new List<string>();
            if (ActivityThread.Top == null)
                return lines;
            lines.Add("[screen] " + Top.GetType().Name + " \"" + Top.Title + "\"");
            Top.Content?.Render(lines);
            lines.AddRange(ActivityThread.Dialogs.Where(d => d.Owner == Top).Select(d => "[dialog] " + d));
            return lines;
        }

        static void Command(string[] words)
        {
            switch (words[0])
            {
                case "show":
                    Screen().ForEach(ActivityThread.Print);
                    break;
                case "type":
                    var field = Find<EditText>(words[1]);
                    field.RequestFocus();
                    field.Text = words.Length > 2 ? words[2] : "";
                    break;
                case "tap":
                    Find<View>(words[1]).Touch();
                    break;
                case "check":
                    Find<CheckBox>(words[1]).PerformClick();
                    break;
                case "row":
                    Find<ListView>(words[1]).TapRow(int.Parse(words[2]));
                    break;
                case "select":
                    Find<Spinner>(words[1]).SetSelection(int.Parse(words[2]));
                    break;
                case "menu":
                    var menu = new Menu();
                    // A new menu is built and OnCreateOptionsMenu is called on every menu command,
                    // whereas Android creates an activity's options menu once and keeps it until
                    // it is invalidated.
                    Top.OnCreateOptionsMenu(menu);
                    if (words.Length == 1)
                        ActivityThread.Print("[menu] " + string.Join(" ", menu.Items.Select(i => Resources.System.GetResourceEntryName(i.ItemId) + " \"" + i.Title + "\"")));
                    else
                        Top.OnOptionsItemSelected(menu.Items.First(i => Resources.System.GetResourceEntryName(i.ItemId) == words[1]));
                    break;
                case "back":
                    Top.OnBackPressed();
                    break;
                case "dialog":
                    if (!((AlertDialog)OpenDialog).Press(string.Join(" ", words.Skip(1))))
                        throw new InvalidOperationException("no such button");
                    break;
                case "date":
                    ((DatePickerDialog)OpenDialog).SetDate(DateTime.ParseExact(words[1], "dd/MM/yyyy", CultureInfo.InvariantCulture));
                    break;
                case "notification":
                    Notification latest;
                    lock (ActivityThread.Notifications) latest = ActivityThread.Notifications.LastOrDefault();
                    if (latest == null)
                        throw new InvalidOperationException("no notification");
                    latest.Tap();
                    break;
                case "push":
                    Push(string.Join(" ", words.Skip(1)));
                    break;
                case "gcm":
                    RegistrationCallback(words);
                    break;
                case "wifi":
                    ConnectivityManager.WifiConnected = words[1] == "on";
                    ActivityThread.Print("[wifi] " + words[1]);
                    break;
                default:
                    throw new InvalidOperationException("unknown command " + words[0]);
            }
        }

        /// <summary>GCM's registration callback: the device was unregistered, or registering failed with the error id.</summary>
        static void RegistrationCallback(string[] words)
        {
            var intent = new Intent(Gcm.Client.Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK).AddCategory(Application.Context.PackageName);
            if (words.Length == 2 && words[1] == "unregistered")
                intent.PutExtra(Gcm.Client.Constants.EXTRA_UNREGISTERED, Application.Context.PackageName);
            else if (words.Length == 3 && words[1] == "error")
                intent.PutExtra(Gcm.Client.Constants.EXTRA_ERROR, words[2]);
            else
                throw new InvalidOperationException("gcm unregistered or gcm error <errorId>");
            Application.Context.SendBroadcast(intent);
        }

        /// <summary>A GCM message with the key=value pairs as extras; a word without '=' continues the value before it.</summary>
        static void Push(string text)
        {
            var intent = new Intent(Gcm.Client.Constants.INTENT_FROM_GCM_MESSAGE).AddCategory(Application.Context.PackageName);
            string key = null, value = null;
            foreach (var word in text.Split(' '))
            {
                if (word.Contains('='))
                {
                    if (key != null)
                        intent.PutExtra(key, value);
                    key = word.Substring(0, word.IndexOf('='));
                    value = word.Substring(word.IndexOf('=') + 1);
                }
                else if (key != null)
                    value += " " + word;
            }
            if (key != null)
                intent.PutExtra(key, value);
            Application.Context.SendBroadcast(intent);
        }
    }
}
