// Stand-in for UnityScript.Lang.Array (UnityScript runtime): the dynamic, untyped list of JavaScript-style Unity scripts.
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
    public class Array : IEnumerable
    {
        private readonly List<object> items = new List<object>();

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }

        public Array() { }

        private Array(IEnumerable values)
        {
            foreach (object v in values) items.Add(v);
        }

        // A built-in array (e.g. string[] from Split) becomes a dynamic Array holding its elements.
        public static implicit operator Array(System.Array values) { return values == null ? null : new Array(values); }

        public int length { get { return items.Count; } }

        public object this[int index] { get { return items[index]; } }

        public void Add(object value) { items.Add(value); }

        public void Clear() { items.Clear(); }

        // Removes and returns the first element (undefined, i.e. null, when empty).
        public object shift()
        {
            if (items.Count == 0) return null;
            object first = items[0];
            items.RemoveAt(0);
            return first;
        }
    }
}
