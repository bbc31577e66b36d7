// Stand-in for Boo.Lang.Runtime.RuntimeServices (Boo runtime): the dynamic operators compiled Boo/UnityScript code calls.
using System;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        public static string op_Addition(string lhs, string rhs) { return string.Concat(lhs, rhs); }

        // Arrays are equal when they hold equal elements in the same order.
        public static bool op_Equality(Array lhs, Array rhs)
        {
            if (ReferenceEquals(lhs, rhs)) return true;
            if (lhs == null || rhs == null || lhs.Length != rhs.Length) return false;
            for (int i = 0; i < lhs.Length; i++)
            {
                if (!EqualityOperator(lhs.GetValue(i), rhs.GetValue(i))) return false;
            }
            return true;
        }

        // Equals carries a type's own equality (UnityEngine.Object's == included).
        public static bool EqualityOperator(object lhs, object rhs)
        {
            if (ReferenceEquals(lhs, rhs)) return true;
            return lhs == null ? rhs.Equals(null) : lhs.Equals(rhs);
        }

        public static object Coerce(object value, Type toType)
        {
            if (value == null || toType.IsInstanceOfType(value)) return value;
            throw new InvalidCastException("Cannot coerce " + value.GetType() + " to " + toType);
        }

        public static int UnboxInt32(object value) { return value is int i ? i : Convert.ToInt32(value); }
        public static float UnboxSingle(object value) { return value is float f ? f : Convert.ToSingle(value); }
    }
}
