// Stand-in for UnityScript.Lang (UnityScript runtime): Extensions (.length) and UnityRuntimeServices (for-in loops).
using System;
using System.Collections;

namespace UnityScript.Lang
{
    public static class Extensions
    {
        public static int get_length(System.Array a) { return a.Length; }
        public static int get_length(string s) { return s.Length; }
    }

    public static class UnityRuntimeServices
    {
        // A for-in loop over a list may assign to its loop variable; Update writes that value back.
        private sealed class ListUpdateableEnumerator : IEnumerator
        {
            private readonly IList list;
            private int index = -1;
            public ListUpdateableEnumerator(IList list) { this.list = list; }
            public object Current { get { return list[index]; } }
            public bool MoveNext() { return ++index < list.Count; }
            public void Reset() { index = -1; }
            public void Update(object newValue)
            {
                if (!list.IsReadOnly && !ReferenceEquals(list[index], newValue)) list[index] = newValue;
            }
        }

        public static IEnumerator GetEnumerator(object obj)
        {
            if (obj == null) throw new NullReferenceException("Cannot iterate over null");
            if (obj is IEnumerator e) return e;
            if (obj is IList list) return new ListUpdateableEnumerator(list);
            if (obj is IEnumerable en) return en.GetEnumerator();
            throw new ArgumentException(obj.GetType() + " is not enumerable");
        }

        public static void Update(IEnumerator e, object newValue)
        {
            ListUpdateableEnumerator u = e as ListUpdateableEnumerator;
            if (u != null) u.Update(newValue);
        }
    }
}
