/*
 * Validates arguments and property values, throwing ArgumentNullException, ArgumentException or
 * ArgumentOutOfRangeException with the offending name when a check fails. When a check passes it
 * returns the value unchanged, so a call can sit inline in an assignment. Entry points come in two
 * families that forward to the same private checks. The Param family takes the name explicitly,
 * while the Prop family gets it from the compiler through CallerMemberName when called inside a
 * property setter. The class holds no state, so calls are independent and can be made in any
 * order, and DebuggerStepThrough keeps the debugger from stepping into these helpers.
 */
namespace Taldevia.PCL.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Parameter validation helpers.  Method calls are named either 'Param' or 'Prop' depending on their
    /// intended usage.  'Param' methods are meant for validating method arguments while 'Prop' methods
    /// are intended for validating property values.  Method behavior is identical where the name is the
    /// only difference.
    /// </summary>
    [DebuggerStepThrough]
    internal static class ThrowIf
    {
        /// <summary>Placeholder for property name when name is missing.</summary>
        private const string MissingPropName = "(missing-property-name)";

        #region Param

        /// <summary>
        /// Forwards unchanged; returning the value lets a caller write field =
        /// ThrowIf.ParamInvalid(uri, "uri") in a single statement.
        /// </summary>
        internal static Uri ParamInvalid(Uri paramValue, string paramName)
        {
            return ThrowIfInvalid(paramValue, paramName);
        }

        /// <summary>
        /// Accepts any T, including value types, which only fail the null check when they are a
        /// Nullable with no value.
        /// </summary>
        internal static T ParamNull<T>(T paramValue, string paramName)
        {
            return ThrowIfNull(paramValue, paramName);
        }

        internal static string ParamNullOrEmpty(string paramValue, string paramName)
        {
            return ThrowIfNullOrEmpty(paramValue, paramName);
        }

        internal static T ParamNullOrEmpty<T>(T paramValue, string paramName) where T : ICollection<T>
        {
            return ThrowIfNullOrEmpty(paramValue, paramName);
        }

        /// <summary>
        /// T2 has to be written out at the call site because C# cannot infer it from the constraint
        /// on T1.
        /// </summary>
        internal static T1 ParamNullEmptyOrContainsNull<T1, T2>(T1 paramValue, string paramName) where T1 : ICollection<T2> where T2 : class
        {
            return ThrowIfNullEmptyOrContainsNull<T1, T2>(paramValue, paramName);
        }

        internal static string ParamNullOrWhiteSpace(string paramValue, string paramName)
        {
            return ThrowIfNullOrWhiteSpace(paramValue, paramName);
        }

        internal static T ParamLessThan<T>(T paramValue, T min, string paramName) where T : IComparable<T>
        {
            return ThrowIfLessThan(paramValue, min, paramName);
        }

        internal static T ParamLessThanOrEqualTo<T>(T paramValue, T minLimit, string paramName) where T : IComparable<T>
        {
            return ThrowIfLessThanOrEqualTo(paramValue, minLimit, paramName);
        }

        internal static T ParamGreaterThanOrEqualTo<T>(T paramValue, T maxLimit, string paramName) where T : IComparable<T>
        {
            return ThrowIfGreaterThanOrEqualTo(paramValue, maxLimit, paramName);
        }

        internal static T ParamGreaterThan<T>(T paramValue, T max, string paramName) where T : IComparable<T>
        {
            return ThrowIfGreaterThan(paramValue, max, paramName);
        }

        internal static T ParamOutOfRange<T>(T paramValue, T min, T max, string paramName) where T : IComparable<T>
        {
            return ThrowIfOutOfRange(paramValue, min, max, paramName);
        }

        internal static T ParamUndefined<T>(T paramValue, string paramName) where T : struct
        {
            return ThrowIfUndefined(paramValue, paramName);
        }

        /// <summary>
        /// Unlike the other Param members, this one returns nothing and uses no shared check; a
        /// false value yields an ArgumentOutOfRangeException whose message is the name followed by
        /// " is false".
        /// </summary>
        public static void ParamFalse(bool value, string name)
        {
            if (!value)
                throw new ArgumentOutOfRangeException(name, name + " is false");
        }

        #endregion

        #region Prop

        /// <summary>
        /// The compiler fills propName with the calling member's name, so a call inside the setter
        /// of a property named Address reports Address. An explicit null falls back to the
        /// placeholder constant.
        /// </summary>
        internal static Uri PropInvalid(Uri newValue, [CallerMemberName] string propName = null)
        {
            return ThrowIfInvalid(newValue, propName ?? MissingPropName);
        }

        internal static T PropNull<T>(T newValue, [CallerMemberName] string propName = null)
        {
            return ThrowIfNull(newValue, propName ?? MissingPropName);
        }

        internal static string PropNullOrEmpty(string newValue, [CallerMemberName] string propName = null)
        {
            return ThrowIfNullOrEmpty(newValue, propName ?? MissingPropName);
        }

        internal static T PropNullOrEmpty<T>(T newValue, [CallerMemberName] string propName = null) where T : ICollection<T>
        {
            return ThrowIfNullOrEmpty(newValue, propName ?? MissingPropName);
        }

        internal static T1 PropNullEmptyOrContainsNull<T1, T2>(T1 newValue, [CallerMemberName] string propName = null) where T1 : ICollection<T2> where T2 : class
        {
            return ThrowIfNullEmptyOrContainsNull<T1, T2>(newValue, propName ?? MissingPropName);
        }

        internal static string PropNullOrWhiteSpace(string newValue, [CallerMemberName] string propName = null)
        {
            return ThrowIfNullOrWhiteSpace(newValue, propName ?? MissingPropName);
        }

        /// <summary>
        /// Applies the same inclusive lower bound as ParamLessThan; only the source of the name
        /// differs.
        /// </summary>
        internal static T PropLessThan<T>(T newValue, T min, [CallerMemberName] string propName = null) where T : IComparable<T>
        {
            return ThrowIfLessThan(newValue, min, propName ?? MissingPropName);
        }

        internal static T PropLessThanOrEqualTo<T>(T newValue, T minLimit, [CallerMemberName] string propName = null) where T : IComparable<T>
        {
            return ThrowIfLessThanOrEqualTo(newValue, minLimit, propName ?? MissingPropName);
        }

        internal static T PropGreaterThanOrEqualTo<T>(T newValue, T maxLimit, [CallerMemberName] string propName = null) where T : IComparable<T>
        {
            return ThrowIfGreaterThanOrEqualTo(newValue, maxLimit, propName ?? MissingPropName);
        }
        
        internal static T PropGreaterThan<T>(T newValue, T max, [CallerMemberName] string propName = null) where T : IComparable<T>
        {
            return ThrowIfGreaterThan(newValue, max, propName ?? MissingPropName);
        }

        internal static T PropOutOfRange<T>(T newValue, T min, T max, [CallerMemberName] string propName = null) where T : IComparable<T>
        {
            return ThrowIfOutOfRange(newValue, min, max, propName ?? MissingPropName);
        }
        
        internal static T PropUndefined<T>(T newValue, [CallerMemberName] string propName = null) where T : struct
        {
            return ThrowIfUndefined(newValue, propName ?? MissingPropName);
        }

        #endregion

        #region Checks

        /// <summary>
        /// Runs three checks in order: null, then relative, then scheme. The first one that fails
        /// throws.
        /// </summary>
        private static Uri ThrowIfInvalid(Uri value, string name)
        {
            if (value == null)
                throw new ArgumentNullException(name);

            // The absolute test has to come before the scheme test because Uri.Scheme throws
            // InvalidOperationException on a relative URI.
            if (!value.IsAbsoluteUri)
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "\"{0}\" is a relative URI. Only absolute URIs are allowed.", value), name);

            if (value.Scheme != "http" && value.Scheme != "https" && value.Scheme != "file")
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "\"{0}\" is not a supported scheme; URI must begin with either \"http\" or \"https\"", value.Scheme), name);

            return value;
        }

        private static T ThrowIfNull<T>(T value, string name)
        {
            // Casting to object lets the null comparison compile for an unconstrained T. A boxed
            // value type is never null, while an empty Nullable boxes to null and is rejected.
            if ((object)value == null)
                throw new ArgumentNullException(name);

            return value;
        }

        private static string ThrowIfNullOrEmpty(string value, string name)
        {
            // Null is tested on its own so that callers get ArgumentNullException for null and
            // ArgumentException for "".
            if (value == null)
                throw new ArgumentNullException(name);

            if (string.IsNullOrEmpty(value))
                throw new ArgumentException("An empty string is not allowed", name);

            return value;
        }

        private static T ThrowIfNullOrEmpty<T>(T value, string name) where T : ICollection<T>
        {
            if (value == null)
                throw new ArgumentNullException(name);

            // Count is read from the collection itself, so a collection holding a single element
            // already passes.
            if (value.Count == 0)
                throw new ArgumentException("An empty collection is not allowed", name);

            return value;
        }

        private static T1 ThrowIfNullEmptyOrContainsNull<T1, T2>(T1 value, string name) where T1 : ICollection<T2> where T2 : class
        {
            if (value == null)
                throw new ArgumentNullException(name);

            if (value.Count == 0)
                throw new ArgumentException("An empty collection is not allowed", name);

            // Relies on the collection's own Contains, so that implementation decides what matches
            // null. The T2 : class constraint is what allows null to be passed here.
            if (value.Contains(null))
                throw new ArgumentException("Collection contains one or more null elements", name);

            return value;
        }

        private static string ThrowIfNullOrWhiteSpace(string value, string name)
        {
            if (value == null)
                throw new ArgumentNullException(name);

            // Null has already been handled, so this branch fires for "" and for strings such as "
            // \t" that consist only of white space.
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException("Argument is null, empty, or contains only white space", name);

            return value;
        }

        private static T ThrowIfLessThan<T>(T value, T min, string name) where T : IComparable<T>
        {
            // Inclusive lower bound: with min 5, a value of 5 gives CompareTo 0 and is returned,
            // while 4 gives a negative result and throws.
            if (value.CompareTo(min) >= 0)
                return value;

            throw new ArgumentOutOfRangeException(name, string.Format(CultureInfo.CurrentCulture, "{0} is less than the minimum valid value of {1}", value, min));
        }

        private static T ThrowIfLessThanOrEqualTo<T>(T value, T minLimit, string name) where T : IComparable<T>
        {
            // Exclusive lower bound: with minLimit 5, the value 5 gives 0, fails the
            // greater-than-zero test and throws, while 6 is returned.
            if (value.CompareTo(minLimit) > 0)
                return value;

            throw new ArgumentOutOfRangeException(name, string.Format(CultureInfo.CurrentCulture, "{0} is less than or equal to the minimum (exclusive) value of {1}", value, minLimit));
        }

        private static T ThrowIfGreaterThanOrEqualTo<T>(T value, T maxLimit, string name) where T : IComparable<T>
        {
            // Exclusive upper bound: with maxLimit 10, 9 is returned and 10 throws.
            if (value.CompareTo(maxLimit) < 0)
                return value;

            throw new ArgumentOutOfRangeException(name, string.Format(CultureInfo.CurrentCulture, "{0} is greater than or equal to the maximum (exclusive) value of {1}", value, maxLimit));
        }

        private static T ThrowIfGreaterThan<T>(T value, T max, string name) where T : IComparable<T>
        {
            // Inclusive upper bound: with max 10, 10 is returned and 11 throws.
            if (value.CompareTo(max) <= 0)
                return value;

            throw new ArgumentOutOfRangeException(name, string.Format(CultureInfo.CurrentCulture, "{0} is greater than the maximum valid value of {1}", value, max));
        }

        private static T ThrowIfOutOfRange<T>(T value, T min, T max, string name) where T : IComparable<T>
        {
            // Both ends are inclusive: for min 1 and max 10, the values 1 and 10 pass, while 0 and
            // 11 throw.
            if (value.CompareTo(min) >= 0 && value.CompareTo(max) <= 0)
                return value;

            // The #,0 pattern formats numeric bounds with group separators, so a bound of 1000
            // appears as 1,000 in cultures that group with commas.
            throw new ArgumentOutOfRangeException(name, string.Format(CultureInfo.CurrentCulture, "{0} is outside valid range [{1:#,0}, {2:#,0}]", value, min, max));
        }

        #endregion

        private static T ThrowIfUndefined<T>(T value, string name) where T : struct
        {
            // Enum.IsDefined requires T to be an enum type and throws ArgumentException for any
            // other struct. For a flags enum, a combination of members that is not itself declared
            // counts as undefined and throws below.
            if (Enum.IsDefined(typeof(T), value))
                return value;

            throw new ArgumentOutOfRangeException(name, string.Format("Internal Error! Unrecognized value '{0}' for type '{1}'", value, value.GetType()));
        }
    }
}
