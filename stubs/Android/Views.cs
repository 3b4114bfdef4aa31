// Stand-in for Android.Views of Mono.Android (not the real Android platform): views built from the
// app's layout XML, focus, clicks, menus, and the text that the device prints for a screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View : Java.Lang.Object
    {
        internal static readonly XNamespace Ns = "http://schemas.android.com/apk/res/android";
        View focused;

        public int Id { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public string ContentDescription { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public ViewGroup Parent { get; internal set; }

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }

            public bool HasFocus { get; private set; }
        }

        View Root { get { return Parent == null ? this : Parent.Root; } }

        protected virtual bool Focusable { get { return false; } }

        public bool HasFocus { get { return Root.focused == this; } }

        public bool RequestFocus()
        {
            if (!Focusable)
                return false;
            var root = Root;
            var old = root.focused;
            if (old != this)
            {
                root.focused = this;
                if (old != null && old.FocusChange != null)
                    old.FocusChange(old, new FocusChangeEventArgs(false));
                FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            }
            return true;
        }

        public virtual bool PerformClick()
        {
            if (Click == null)
                return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        /// <summary>A touch, as Android handles it: a focusable view that has no focus yet takes it
        /// and is not clicked; any other view is clicked.</summary>
        public void Touch()
        {
            if (Focusable && !HasFocus)
                RequestFocus();
            else
                PerformClick();
        }

        public virtual T FindViewById<T>(int id) where T : View { return Id == id ? (T)this : null; }

        /// <summary>
        /// Only looks the resource up, so an unknown id still fails, but nothing is drawn or
        /// stored; Android sets the view's background to that drawable.
        /// </summary>
        public void SetBackgroundResource(int resid) { Resources.System.GetFile(resid); }

        internal virtual void Inflated(XElement e)
        {
            var id = (string)e.Attribute(Ns + "id");
            if (id != null)
            {
                var name = id.Substring(id.IndexOf('/') + 1);
                Id = Resources.System.GetIdentifier(name, "id", null);
                if (Id == 0)
                    throw new Resources.NotFoundException("No Resource.Id." + name);
            }
            Tag = (string)e.Attribute(Ns + "tag");
            ContentDescription = (string)e.Attribute(Ns + "contentDescription");
            var visibility = (string)e.Attribute(Ns + "visibility");
            if (visibility != null)
                Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
        }

        /// <summary>The layout pass, after the screen is first shown.</summary>
        internal virtual void Layout() { }

        /// <summary>The lines the device prints for this view when it is visible.</summary>
        public virtual void Render(List<string> lines)
        {
            if (Visibility == ViewStates.Visible)
                lines.Add((Id == 0 ? "" : Resources.System.GetResourceEntryName(Id) + " ") + GetType().Name + (Enabled ? "" : " (disabled)") + Describe());
        }

        protected virtual string Describe() { return ""; }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public int ChildCount { get { return children.Count; } }

        public View GetChildAt(int index) { return index >= 0 && index < children.Count ? children[index] : null; }

        public void AddView(View child)
        {
            // There is no check that the child already has a parent: Android throws
            // IllegalStateException for such a child, while here it is added again and its Parent
            // moves to this group.
            children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View view)
        {
            if (children.Remove(view))
                view.Parent = null;
        }

        public override T FindViewById<T>(int id)
        {
            return base.FindViewById<T>(id) ?? children.Select(c => c.FindViewById<T>(id)).FirstOrDefault(v => v != null);
        }

        internal override void Layout()
        {
            foreach (var child in children.ToList())
                child.Layout();
        }

        /// <summary>A layout prints no line of its own, only its children.</summary>
        public override void Render(List<string> lines)
        {
            if (Visibility != ViewStates.Visible)
                return;
            if (Describe() != null)
                base.Render(lines);
            foreach (var child in children)
                child.Render(lines);
        }

        protected override string Describe() { return null; }
    }

    /// <summary>Builds views from the app's layout XML: the element names are the widget classes.</summary>
    public class LayoutInflater
    {
        readonly Context context;

        public LayoutInflater(Context context) { this.context = context; }

        public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(XElement.Load(context.Resources.GetFile(resource)));
            if (root != null && attachToRoot)
                root.AddView(view);
            return view;
        }

        static View Build(XElement e)
        {
            // Only class names in Android.Widget or Android.Views of this assembly are found;
            // Android also inflates a custom view named by its fully qualified class name, which
            // fails here.
            var type = typeof(View).Assembly.GetType("Android.Widget." + e.Name.LocalName) ?? typeof(View).Assembly.GetType("Android.Views." + e.Name.LocalName);
            if (type == null)
                throw new InvalidOperationException("Binary XML: error inflating class " + e.Name.LocalName);
            var view = (View)Activator.CreateInstance(type);
            view.Inflated(e);
            foreach (var child in e.Elements())
                ((ViewGroup)view).AddView(Build(child));
            return view;
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
    }

    public interface IMenu
    {
        IList<IMenuItem> Items { get; }
    }

    public class Menu : IMenu
    {
        public IList<IMenuItem> Items { get; } = new List<IMenuItem>();
    }

    class MenuItem : IMenuItem
    {
        public int ItemId { get; set; }
        public string Title { get; set; }
    }

    /// <summary>Fills a menu from menu XML (kept under layout or menu).</summary>
    public class MenuInflater
    {
        public void Inflate(int menuRes, IMenu menu)
        {
            // Only top-level item elements are read, and only their id and title are kept;
            // Android's MenuInflater also builds items inside group elements and submenus and
            // reads attributes such as icon.
            foreach (var item in XElement.Load(Resources.System.GetFile(menuRes)).Elements("item"))
            {
                var id = (string)item.Attribute(View.Ns + "id");
                menu.Items.Add(new MenuItem
                {
                    ItemId = Resources.System.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id", null),
                    Title = (string)item.Attribute(View.Ns + "title")
                });
            }
        }
    }
}
