/*
 * Makes deep copies by reflection: each object is cloned shallowly, then every non-primitive field
 * of it and of its base types is replaced by a copy of its own. A reference-keyed map from
 * originals to copies, filled before the fields are walked, lets shared and cyclic references
 * reuse one copy and keeps the recursion finite.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Selrolio.Common.Helpers
{
    public static class CopyExtensions
    {
        /// <summary>
        /// MemberwiseClone is protected on object, so it is reached through reflection to clone
        /// objects of any type.
        /// </summary>
        private static readonly MethodInfo MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// A deep copy: each object reached is copied once, so the models' reference cycles come out
        /// as the same cycles between the copies. Event subscribers are not copied; types, reflection
        /// objects and WPF objects are shared.
        /// </summary>
        public static T Copy<T>(this T source)
        {
            return (T)DeepCopy(source, new Dictionary<object, object>(new ReferenceComparer()));
        }

        private static object DeepCopy(object source, Dictionary<object, object> copies)
        {
            if (source == null) return null;
            var type = source.GetType();
            if (type.IsPrimitive || type.IsEnum || source is string || source is Type || source is MemberInfo || source is DependencyObject) return source;
            if (copies.TryGetValue(source, out var existing)) return existing;
            if (source is Delegate) return null;
            if (source is Array array)
            {
                var arrayCopy = (Array)array.Clone();
                copies[source] = arrayCopy;
                // After Clone, an array of a primitive element type already holds copies of its
                // values; for any other element type, each element is copied in turn.
                if (!type.GetElementType().IsPrimitive)
                {
                    for (var i = 0; i < array.Length; i++) arrayCopy.SetValue(DeepCopy(array.GetValue(i), copies), i);
                }
                return arrayCopy;
            }
            var copy = MemberwiseClone.Invoke(source, null);
            copies[source] = copy;
            // GetFields with DeclaredOnly gives only a type's own fields, so the base types are
            // walked one by one to reach the private fields they declare.
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.FieldType.IsPrimitive || field.FieldType.IsEnum) continue;
                    field.SetValue(copy, DeepCopy(field.GetValue(source), copies));
                }
            }
            return copy;
        }

        private class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);

            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
