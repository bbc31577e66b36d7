// Stand-in for Boo.Lang.Runtime.RuntimeServices (Boo runtime): the dynamic operators compiled Boo/UnityScript code calls.
using System;
using System.Reflection;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        public static string op_Addition(string lhs, string rhs) { return string.Concat(lhs, rhs); }
        public static string op_Addition(string lhs, object rhs) { return string.Concat(lhs, rhs); }
        public static string op_Addition(object lhs, string rhs) { return string.Concat(lhs, rhs); }

        public static object op_Addition(object lhs, object rhs)
        {
            if (lhs is string || rhs is string) return string.Concat(lhs, rhs);
            if (IsNumber(lhs) && IsNumber(rhs))
            {
                if (IsInteger(lhs) && IsInteger(rhs))
                {
                    long sum = Convert.ToInt64(lhs) + Convert.ToInt64(rhs);
                    return lhs is long || rhs is long || lhs is uint || rhs is uint || lhs is ulong || rhs is ulong ? (object)sum : (int)sum;
                }
                if (lhs is double || rhs is double || lhs is decimal || rhs is decimal) return Convert.ToDouble(lhs) + Convert.ToDouble(rhs);
                return Convert.ToSingle(lhs) + Convert.ToSingle(rhs);
            }
            object result;
            if (TryOperator("op_Addition", lhs, rhs, out result)) return result;
            throw new InvalidOperationException("Operator + is not applicable to " + TypeName(lhs) + " and " + TypeName(rhs));
        }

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

        public static bool EqualityOperator(object lhs, object rhs)
        {
            if (ReferenceEquals(lhs, rhs)) return true;
            if (IsNumber(lhs) && IsNumber(rhs))
            {
                if (IsInteger(lhs) && IsInteger(rhs)) return Convert.ToInt64(lhs) == Convert.ToInt64(rhs);
                return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
            }
            object result;
            if (TryOperator("op_Equality", lhs, rhs, out result)) return (bool)result;
            if (lhs == null) return rhs.Equals(null);
            if (rhs == null) return lhs.Equals(null);
            return lhs.Equals(rhs);
        }

        public static object Coerce(object value, Type toType)
        {
            if (value == null || toType.IsInstanceOfType(value)) return value;
            Type target = Nullable.GetUnderlyingType(toType) ?? toType;
            if (value is IConvertible && (target.IsPrimitive || target == typeof(string) || target == typeof(decimal)))
            {
                return Convert.ChangeType(value, target);
            }
            if (target.IsEnum && IsInteger(value)) return Enum.ToObject(target, value);
            foreach (string name in new[] { "op_Implicit", "op_Explicit" })
            {
                foreach (Type t in new[] { value.GetType(), target })
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    {
                        ParameterInfo[] p = m.GetParameters();
                        if (m.Name == name && m.ReturnType == target && p.Length == 1 && p[0].ParameterType.IsInstanceOfType(value))
                        {
                            return m.Invoke(null, new[] { value });
                        }
                    }
                }
            }
            throw new InvalidCastException("Cannot coerce " + TypeName(value) + " to " + toType);
        }

        public static int UnboxInt32(object value) { return value is int i ? i : Convert.ToInt32(value); }
        public static float UnboxSingle(object value) { return value is float f ? f : Convert.ToSingle(value); }

        private static bool IsNumber(object o)
        {
            return o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint || o is long || o is ulong
                || o is float || o is double || o is decimal;
        }

        private static bool IsInteger(object o)
        {
            return o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint || o is long || o is ulong;
        }

        private static string TypeName(object o) { return o == null ? "null" : o.GetType().ToString(); }

        // A user-defined static operator (e.g. UnityEngine.Object's ==) on either operand's type.
        private static bool TryOperator(string name, object lhs, object rhs, out object result)
        {
            result = null;
            foreach (object side in new[] { lhs, rhs })
            {
                if (side == null) continue;
                for (Type t = side.GetType(); t != null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
                    {
                        ParameterInfo[] p = m.GetParameters();
                        if (m.Name != name || p.Length != 2) continue;
                        if (!Accepts(p[0].ParameterType, lhs) || !Accepts(p[1].ParameterType, rhs)) continue;
                        result = m.Invoke(null, new[] { lhs, rhs });
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool Accepts(Type t, object value)
        {
            return value == null ? !t.IsValueType : t.IsInstanceOfType(value);
        }
    }
}
