// Stand-in for Firebase Analytics: each logged event is printed.
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name, value;
        public Parameter(string name, string value) { this.name = name; this.value = value; }
        /// <summary>
        /// Stores the number as text; Firebase keeps it an integer.
        /// </summary>
        public Parameter(string name, long value) : this(name, value.ToString()) { }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters) =>
            UnityEngine.Engine.Out.WriteLine("analytics: " + name + string.Concat(parameters.Select(p => " " + p.name + "=" + p.value)));
    }
}
