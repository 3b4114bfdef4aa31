// Stand-in for Android.Widget of Mono.Android (not the real Android platform): the widgets the
// app's layouts use, list and spinner adapters, and toasts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Text;
using Android.Views;

namespace Android.Widget
{
    public class LinearLayout : ViewGroup { }

    public class ScrollView : ViewGroup { }

    public class TableLayout : ViewGroup { }

    public class TableRow : ViewGroup { }

    public class ProgressBar : View { }

    public class TextView : View
    {
        public string Text { get; set; } = "";

        internal override void Inflated(XElement e)
        {
            base.Inflated(e);
            Text = (string)e.Attribute(Ns + "text") ?? "";
        }

        protected override string Describe() { return " \"" + Text + "\""; }
    }

    public class Button : TextView { }

    public class EditText : TextView
    {
        static readonly Dictionary<string, InputTypes> inputTypes = new Dictionary<string, InputTypes>
        {
            { "text", InputTypes.ClassText },
            { "textPassword", InputTypes.ClassText | InputTypes.TextVariationPassword },
            { "number", InputTypes.ClassNumber },
            { "numberDecimal", InputTypes.ClassNumber | InputTypes.NumberFlagDecimal },
            { "phone", InputTypes.ClassPhone },
            { "date", InputTypes.ClassDatetime | InputTypes.DatetimeVariationDate },
        };

        public string Error { get; set; }
        public InputTypes InputType { get; set; } = InputTypes.ClassText;

        protected override bool Focusable { get { return true; } }

        /// <summary>
        /// Only checks that each nonzero resource exists; unlike Android, no drawable is set on the
        /// field.
        /// </summary>
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
            foreach (var id in new[] { left, top, right, bottom }.Where(d => d != 0))
                Resources.System.GetFile(id);
        }

        internal override void Inflated(XElement e)
        {
            base.Inflated(e);
            var type = (string)e.Attribute(Ns + "inputType");
            if (type != null)
                InputType = type.Split('|').Aggregate((InputTypes)0, (all, t) => all | inputTypes[t]);
        }

        protected override string Describe()
        {
            var text = InputType.HasFlag(InputTypes.TextVariationPassword) ? Android.Text.Method.PasswordTransformationMethod.Transform(Text) : Text;
            return " \"" + text + "\"" + (HasFocus ? " (focused)" : "") + (Error == null ? "" : " error: " + Error.Replace("\n", " / "));
        }
    }

    public class CompoundButton : Button
    {
        bool isChecked;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }

            public bool IsChecked { get; private set; }
        }

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        /// <summary>
        /// Always reports true, where Android's CompoundButton returns what View.PerformClick gave,
        /// true only when a click handler ran; so TapRow never raises ItemClick for a row that is a
        /// CompoundButton.
        /// </summary>
        public override bool PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
            return true;
        }

        protected override string Describe() { return (Checked ? " [x]" : " [ ]") + base.Describe(); }
    }

    public class CheckBox : CompoundButton { }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text) { this.text = text; }

        /// <summary>
        /// The context and duration are ignored; Show prints the text at once rather than showing a
        /// timed popup.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast(text); }

        public void Show() { ActivityThread.Print("[toast] " + text); }
    }

    public interface IListAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public class ArrayAdapter : BaseAdapter
    {
        readonly Context context;
        readonly IList objects;

        /// <summary>
        /// The row layout id is ignored: rows are bare TextViews, where Android inflates that
        /// layout for each row.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, IList objects)
        {
            this.context = context;
            this.objects = objects;
        }

        public override int Count { get { return objects.Count; } }

        /// <summary>
        /// Gives the item's text rather than the item itself, as Android's ArrayAdapter would.
        /// </summary>
        public override Java.Lang.Object GetItem(int position) { return objects[position].ToString(); }

        public override long GetItemId(int position) { return position; }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView as TextView ?? new TextView();
            view.Text = objects[position].ToString();
            return view;
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        public IListAdapter Adapter { get; set; }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position) { Position = position; }

            public int Position { get; private set; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(int position) { Position = position; }

            public int Position { get; private set; }
        }

        public int SelectedItemPosition { get; protected set; }


        /// <summary>
        /// With no adapter or a negative position this throws, where Android returns null.
        /// </summary>
        public Java.Lang.Object GetItemAtPosition(int position) { return Adapter.GetItem(position); }

        protected void OnItemClick(int position) { ItemClick?.Invoke(this, new ItemClickEventArgs(position)); }

        protected void OnItemSelected(int position) { ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position)); }
    }

    public class ListView : AdapterView
    {
        readonly List<View> rows = new List<View>();

        /// <summary>The row view for a position, built by the adapter (reusing the view it built before).</summary>
        public View GetRow(int position)
        {
            while (rows.Count <= position)
                rows.Add(null);
            return rows[position] = Adapter.GetView(position, rows[position], this);
        }

        /// <summary>A tapped row: the row's own click handlers take it, else the list's ItemClick.</summary>
        public void TapRow(int position)
        {
            if (!GetRow(position).PerformClick())
                OnItemClick(position);
        }

        public override void Render(List<string> lines)
        {
            if (Visibility != ViewStates.Visible)
                return;
            var count = Adapter == null ? 0 : Adapter.Count;
            lines.Add(Resources.System.GetResourceEntryName(Id) + " ListView, " + count + " rows");
            for (int i = 0; i < count; i++)
            {
                var row = new List<string>();
                GetRow(i).Render(row);
                lines.Add("  [" + i + "] " + string.Join(" | ", row.Select(r => r.Substring(Math.Max(0, r.IndexOf('"'))))));
            }
        }
    }

    public class Spinner : AdapterView
    {
        bool selectionReported;

        /// <summary>Android's first layout pass reports the initial selection.</summary>
        internal override void Layout()
        {
            if (Adapter != null && Adapter.Count > 0 && !selectionReported)
            {
                selectionReported = true;
                OnItemSelected(SelectedItemPosition);
            }
        }

        public void SetSelection(int position)
        {
            if (position == SelectedItemPosition && selectionReported)
                return;
            SelectedItemPosition = position;
            selectionReported = true;
            OnItemSelected(position);
        }

        protected override string Describe()
        {
            var count = Adapter == null ? 0 : Adapter.Count;
            return string.Concat(Enumerable.Range(0, count).Select(i => (i == SelectedItemPosition ? " *" : " ") + i + ":\"" + Adapter.GetItem(i) + "\""));
        }
    }
}
