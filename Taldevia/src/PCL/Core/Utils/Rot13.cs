using System.Text;
using static Taldevia.PCL.Common.ThrowIf;

namespace Taldevia.PCL.Core.Utils
{
    /// <summary>
    /// Performs translations of ROT 13 shift encoding for text.
    /// </summary>
    internal static class Rot13
    {
        /// <summary>This method converts an input string using the ROT 13 shift encoding algorithm.</summary>
        /// <param name="input">The text to be shift encoded.</param>
        /// <returns>A string that represents the input string converted using ROT 13.</returns>
        public static string ToRot13(string input)
        {
            // Null input is rejected up front; an empty string returns an empty string.
            ParamNull(input, nameof(input));
            var sb = new StringBuilder(input.Length);
            var test = input.ToCharArray();
            foreach (var value in test)
            {
                char shifted;
                if (value >= 'a' && value <= 'z')
                {
                    // Letters after 'm' shift back 13 and the rest shift forward 13, so the result
                    // stays within a to z: 'n' becomes 'a' and 'a' becomes 'n'. Applying it twice
                    // gives back the input.
                    shifted = value > 'm' ? (char)(value - 13) : (char)(value + 13);
                }
                else if (value >= 'A' && value <= 'Z')
                {
                    shifted = value > 'M' ? (char)(value - 13) : (char)(value + 13);
                }
                else
                {
                    // Digits, punctuation and non-ASCII letters pass through unchanged.
                    shifted = value;
                }
                sb.Append(shifted);
            }
            return sb.ToString();
        }
    }
}
