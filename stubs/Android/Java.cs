// Stand-in for Java.Lang.Object of Mono.Android (not the real Android platform): the base of the
// platform's objects, with the implicit conversions from int and string that the app relies on.
namespace Java.Lang
{
    public class Object
    {
        readonly object value;

        public Object() { }

        Object(object value) { this.value = value; }

        public static implicit operator Object(string value) { return value == null ? null : new Object(value); }

        public static implicit operator Object(int value) { return new Object(value); }

        public override string ToString() { return value != null ? value.ToString() : base.ToString(); }
    }
}
