/*
 * Reflection helpers that read, write or invoke members by name, including private members
 * declared on base classes. The GetAll methods walk the BaseType chain recursively and query each
 * level with DeclaredOnly. That lists every member once under its declaring type, most derived
 * type first. The accessors search those lists case-insensitively and take the first hit, so a
 * derived member shadows a same-named base member. A null target or an unmatched name yields
 * default(T) or does nothing, rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;

#nullable enable
namespace SybeNix.RuntimeBase.Code.Sys
{
	public static class ReflectionHelpers
	{
		[JetBrains.Annotations.NotNull]
		public static IEnumerable<FieldInfo> GetAllFields(Type? t)
		{
			// The recursion stops here once BaseType runs out past the root of the chain.
			if (t == null)
			{
				return Array.Empty<FieldInfo>();
			}
			// Base-type fields are appended after the derived ones, and the recursive Concat is
			// enumerated lazily.
			return t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Concat(GetAllFields(t.BaseType));
		}

		[JetBrains.Annotations.NotNull]
		public static IEnumerable<FieldInfo> GetAllStaticFields(Type t)
		{
			if (t == null)
			{
				return Array.Empty<FieldInfo>();
			}
			// Every level is restricted to statics, so instance fields of ancestors are not included.
			return t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Concat(GetAllStaticFields(t.BaseType!));
		}

		[JetBrains.Annotations.NotNull]
		public static IEnumerable<PropertyInfo> GetAllProperties(Type? t)
		{
			if (t == null)
			{
				return Array.Empty<PropertyInfo>();
			}
			return t.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty).Concat(GetAllProperties(t.BaseType));
		}

		[JetBrains.Annotations.NotNull]
		public static IEnumerable<MethodInfo> GetAllMethods(Type? t)
		{
			if (t == null)
			{
				return Array.Empty<MethodInfo>();
			}
			return t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty).Concat(GetAllMethods(t.BaseType));
		}

		/// <summary>
		/// The NotNull annotation is only a hint; a null receiver is still handled below by
		/// returning default.
		/// </summary>
		[return: MaybeNull]
		public static T GetProperty<T>([JetBrains.Annotations.NotNull] this object o, string propertyName)
		{
			if (o == null)
			{
				return default(T);
			}
			PropertyInfo? property = GetAllProperties(o.GetType()).FirstOrDefault((PropertyInfo f) => string.Equals(f.Name, propertyName, StringComparison.InvariantCultureIgnoreCase));
			if (property != null)
			{
				// The cast throws InvalidCastException if the stored value is not a T. Static
				// properties also match and are read regardless of o.
				return (T)(property.GetValue(o, Array.Empty<object>()));
			}
			return default(T);
		}

		public static void SetProperty([JetBrains.Annotations.NotNull] this object o, string propertyName, object value)
		{
			if (o == null)
			{
				return;
			}
			PropertyInfo? property = GetAllProperties(o.GetType()).FirstOrDefault((PropertyInfo f) => string.Equals(f.Name, propertyName, StringComparison.InvariantCultureIgnoreCase));
			if (property != null)
			{
				// SetValue throws if the value's type does not fit the property or the property
				// has no setter.
				property.SetValue(o, value);
			}
		}

		[return: MaybeNull]
		public static T GetField<T>([JetBrains.Annotations.NotNull] this object o, string fieldName)
		{
			if (o == null)
			{
				return default(T);
			}
			FieldInfo? field = GetAllFields(o.GetType()).FirstOrDefault((FieldInfo f) => string.Equals(f.Name, fieldName, StringComparison.InvariantCultureIgnoreCase));
			if (field != null)
			{
				return (T)(field.GetValue(o));
			}
			return default(T);
		}

		[return: MaybeNull]
		public static T GetStaticField<T>([JetBrains.Annotations.NotNull] this Type fromType, string fieldName)
		{
			// GetValue(null) is only valid for static fields, and only static fields are searched.
			FieldInfo? field = GetAllStaticFields(fromType).FirstOrDefault((FieldInfo f) => string.Equals(f.Name, fieldName, StringComparison.InvariantCultureIgnoreCase));
			if (field != null)
			{
				return (T)(field.GetValue(null));
			}
			return default(T);
		}

		public static void SetField<T>([JetBrains.Annotations.NotNull] this object o, string fieldName, T value)
		{
			if (o == null)
			{
				return;
			}
			FieldInfo? field = GetAllFields(o.GetType()).FirstOrDefault((FieldInfo f) => string.Equals(f.Name, fieldName, StringComparison.InvariantCultureIgnoreCase));
			if (field != null)
			{
				field.SetValue(o, value);
			}
		}

		[return: MaybeNull]
		public static T CallMethod<T>([JetBrains.Annotations.NotNull] this object o, string methodName, params object[] parameters)
		{
			if (o == null)
			{
				return default(T);
			}
			// Only the name is matched, not the parameter types. With overloads, the first one
			// found is invoked, and a parameters array that does not fit makes Invoke throw.
			MethodInfo? method = GetAllMethods(o.GetType()).FirstOrDefault((MethodInfo f) => string.Equals(f.Name, methodName, StringComparison.InvariantCultureIgnoreCase));
			if (method != null)
			{
				return (T)(method.Invoke(o, parameters));
			}
			return default(T);
		}

		public static void CallMethod([JetBrains.Annotations.NotNull] this object o, string methodName, params object[] parameters)
		{
			if (o == null)
			{
				return;
			}
			MethodInfo? method = GetAllMethods(o.GetType()).FirstOrDefault((MethodInfo f) => string.Equals(f.Name, methodName, StringComparison.InvariantCultureIgnoreCase));
			// Same first-by-name matching as the generic overload; any return value is discarded.
			if (method != null)
			{
				method.Invoke(o, parameters);
			}
		}
	}
}
