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
        public static IEnumerator GetEnumerator(object obj) { return ((IEnumerable)obj).GetEnumerator(); }

        // The runtime writes a for-in loop's variable back into a list only; the loops here walk transforms and key collections.
        public static void Update(IEnumerator e, object newValue) { }
    }
}
