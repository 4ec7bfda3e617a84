using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Taldevia.PCL.Common;
using Taldevia.PCL.Properties;

namespace Taldevia.PCL.Core.RestApi.Communication
{
    /// <summary>
    /// Holds an ordered list of product tokens and renders them as one User-Agent value separated
    /// by single spaces.
    /// </summary>
    internal sealed class UserAgent
    {
        private const string Unknown = "unknown";
        private readonly IList<string> _products = new List<string>();

        /// <summary>
        /// The whole string goes through ValidateProduct, so a malformed product throws
        /// FormatException here rather than being rewritten.
        /// </summary>
        public UserAgent(string product)
        {
            // Use ValidateProduct instead of Sanitize when setting the 'product' field so that
            // an exception is thrown if the provided product name is invalid
            ValidateProduct(product);
            _products.Add(product);
        }

        /// <summary>
        /// Never throws for bad input: every part is sanitized, and a blank name becomes "unknown".
        /// </summary>
        public UserAgent(string name, string version, string comment = null)
        {
            _products.Add(Sanitize(name, version, comment));
        }

        public override string ToString()
        {
            // With no products added the result is an empty string; the constructors always add
            // one, so this only happens if none was added.
            return String.Join(" ", _products.ToArray());
        }

        public void Add(string product)
        {
            // Throw if the provided name is invalid instead of sanitizing it
            ValidateProduct(product);
            _products.Add(product);
        }

        public void Add(string name, string version, string comment = null)
        {
            _products.Add(Sanitize(name, version, comment));
        }

        private static string Sanitize(string name, string version = null, string comment = null)
        {
            // The same separator set the regex below rejects; each such character in the name or
            // version becomes '_'.
            var invalidChars = "\"(),/:;<=>?@[\\]{}".ToCharArray();

            name = (name ?? String.Empty).Trim();
            name = (name.Length > 0) ? name.ReplaceAny(invalidChars, '_') : Unknown;

            version = (version ?? String.Empty).Trim();
            // A blank version is dropped entirely, so there is no trailing '/' after the name.
            version = (version.Length > 0) ? version.ReplaceAny(invalidChars, '_') : null;

            // Remove any extra parens around the comment and trim whitespace so that there is
            // both a left and right paren character plus one character in between (an empty or
            // null comment results in no comment).
            comment = (comment ?? String.Empty).Trim();
            // Each pass strips one outer pair, e.g. "((x))" becomes "(x)", then "x". It stops when
            // either end lacks a paren, so "(a) (b)" is kept as it is.
            while (comment.Length > 0)
            {
                if (!comment.StartsWith("(") || !comment.EndsWith(")"))
                    break;
                comment = comment.Substring(1, comment.Length - 2).Trim();
            }

            // Finally, ensure the comment contains a set of balanced parentheses
            if (comment.Length > 0)
            {
                // An inner pair that stays unmatched after stripping, e.g. "a(b", has every paren
                // turned into '_', giving "a_b", so the wrapping parens added below stay the only
                // unmatched-looking ones.
                if (!comment.IsBalanced('(', ')'))
                    comment = comment.Replace('(', '_').Replace(')', '_');
            }
            else
            {
                comment = null;
            }

            // Output shape is "name[/version][ (comment)]", e.g. ("Foo", "1.2", "x") gives
            // "Foo/1.2 (x)".
            var builder = new StringBuilder(name);
            if (version != null)
            {
                builder.Append('/');
                builder.Append(version);
            }
            if (comment != null)
            {
                builder.Append(" (");
                builder.Append(comment);
                builder.Append(')');
            }

            return builder.ToString();
        }

        /// <summary>
        /// Anchored with \A and \Z, so the whole string must match. The comment must start with '('
        /// and end with ')', after one or more spaces following the name or version.
        /// </summary>
        private static readonly Regex ParseProductRegex = new Regex(
            // format is: <name> [/<version>] [<space(s)>(<comment>)]
            @"\A(?<name>[^""(),/:;<=>?@[\\\]{}]+)(?:/(?<version>[^""""(),/:;<=>?@[\\\]{}]+))?(?: +(?<comment>\(.+\)))?\Z",
            RegexOptions.IgnoreCase);

        private static void ValidateProduct(string product)
        {
            ThrowIf.ParamNull(product, nameof(product));
            var match = ParseProductRegex.Match(product);
            if (!match.Success)
                throw new FormatException(Resources.UnrecognizedFormatOrInvalidChars);
            // A name made only of whitespace matches the character class, so it has to be rejected
            // separately.
            if (match.Groups["name"].Value.Trim().Length == 0)
                throw new FormatException(Resources.ProductNameTokenIsBlank);
            var comment = match.Groups["comment"].Value;
            // The regex only checks the outer parens; this rejects inner nesting that does not
            // match.
            if (!String.IsNullOrWhiteSpace(comment) && !comment.IsBalanced('(', ')'))
                throw new FormatException(Resources.UnbalancedParensInComment);
        }
    }
}
