using System;
using System.Linq;
using System.Text;
using Taldevia.PCL.Properties;

namespace Taldevia.PCL.Common
{
    internal static class StringExtensions
    {
        /// <summary>
        /// Example: "maxMessageAge" becomes "max Message Age". Only a lower-then-upper boundary
        /// splits, so "HTTPServer" stays unchanged.
        /// </summary>
        internal static string CamelCaseToHuman(this string instance)
        {
            ThrowIf.ParamNull(instance, nameof(instance));

            // insert space before any character that's lower and followed by an upper-case character
            var sb = new StringBuilder();
            for (var i = 0; i < instance.Length; i++)
            {
                var c = instance[i];
                sb.Append(c);
                if (char.IsLower(c) && i + 1 < instance.Length && char.IsUpper(instance[i + 1]))
                {
                    sb.Append(' ');
                }
            }

            return sb.ToString();
        }

        /// <summary>Replaces any sequence of one or more illegal characters with the specified replacement
        /// character, or underscore if none specified.</summary>
        /// <exception cref="ArgumentNullException"><c>instance </c> or <c>illegalChars </c>is
        /// <c>null </c>.</exception>
        internal static string ReplaceAny(this string instance, char[] illegalChars, char replaceWith = '_')
        {
            // Each illegal character is replaced one for one: "a//b" with '/' gives "a__b", not
            // "a_b". An empty illegalChars array makes Split break on white space instead.
            ThrowIf.ParamNull(instance, nameof(instance));
            ThrowIf.ParamNull(illegalChars, nameof(illegalChars));

            // overview:
            //      split the instance string on illegal character; creates n+1 strings from n illegal characters
            //      join the cut up strings with the replace-with character, creates n replacement characters
            var substrings = instance.Split(illegalChars);
            return string.Join(replaceWith.ToString(), substrings);
        }

        /// <summary>
        /// Tells indication if a string contains the specified value.
        /// </summary>
        /// <param name="instance">The instance to be checked for containing the specified value.</param>
        /// <param name="value">The value to look for in the instance.</param>
        /// <param name="comparisonType">One of the <see cref="StringComparison"/> values.</param>
        /// <returns>True if the given <c>value </c> is found within the <c>instance </c> using the specified
        /// <c>comparisonType </c>.</returns>
        /// <exception cref="System.ArgumentNullException">instance or value is
        /// null.</exception>
        public static bool
        Contains(this string instance, string value, StringComparison comparisonType)
        {
            ThrowIf.ParamNull(instance, nameof(instance));
            ThrowIf.ParamNull(value, nameof(value));
            // An empty value is always found at index 0, so this returns true.
            return instance.IndexOf(value, comparisonType) >= 0;
        }

        internal static bool
        IsBalanced(this string instance, char startChar, char endChar)
        {
            ThrowIf.ParamNull(instance, nameof(instance));
            // Identical start and end characters would make every character count as an opening,
            // so they are rejected.
            if (startChar == endChar)
            {
                throw new ArgumentOutOfRangeException(nameof(endChar), Resources.StartAndEndAreIdentical);
            }

            var nestCount = 0;
            foreach (var c in instance)
            {
                if (c == startChar)
                {
                    nestCount++;
                }
                else if (c == endChar)
                {
                    nestCount--;
                }
                // A closing character before its matching opening fails at once, so ")(" is not
                // balanced even though the counts are equal.
                if (nestCount < 0)
                {
                    // gone negative
                    return false;
                }
            }

            return nestCount == 0;
        }
    }
}
