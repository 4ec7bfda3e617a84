using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Taldevia.PCL.Common;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Properties;

namespace Taldevia.PCL.Core.Serialization
{
    /// <summary>
    /// Class for storing a nested collection of key-value pairs used by AbstractSerializer.
    /// A value can be a string, a list of strings, or another TaldeviaDictionary.
    /// null values are supported.
    /// </summary>
    internal sealed class TaldeviaDictionary : IEnumerable
    {
        #region Public & Internal Methods and Constructors

        /// <summary>
        /// Initializes a new instance of the TaldeviaDictionary class.
        /// </summary>
        public TaldeviaDictionary()
        {
            this.Dictionary = new Dictionary<string, object>();
        }

        /// <summary>
        /// Initializes a new instance of the TaldeviaDictionary class that is a copy of the
        /// specified dictionary.
        /// </summary>
        /// <param name="dictionary"> The dictionary that is copied and added to this instance. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> dictionary is null. </exception>
        public TaldeviaDictionary(IDictionary<string, string> dictionary)
        {
            ThrowIf.ParamNull(dictionary, "dictionary");

            // Capacity is preset to the source count; Add(IDictionary) below does the copy and its
            // duplicate check.
            this.Dictionary = new Dictionary<string, object>(dictionary.Count);

            this.Add(dictionary);
        }

        /// <summary>
        /// Initializes a new instance of the TaldeviaDictionary class with the specified key and a null value.
        /// </summary>
        /// <param name="key"> Dictionary key of the first item in a new dictionary. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. </exception>
        public TaldeviaDictionary(string key)
        {
            ThrowIf.ParamNull(key, "key");

            this.Dictionary = new Dictionary<string, object>();

            this.Add(key);
        }

        /// <summary>
        /// Initializes a new instance of the TaldeviaDictionary class with the specified key and string value.
        /// </summary>
        /// <param name="key"> Dictionary key of the first item in a new dictionary. </param>
        /// <param name="value"> Dictionary value of the first item in a new dictionary. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. -or- value is null. </exception>
        public TaldeviaDictionary(string key, string value)
        {
            ThrowIf.ParamNull(key, "key");
            ThrowIf.ParamNull(value, "value");

            this.Dictionary = new Dictionary<string, object>();

            this.Add(key, value);
        }

        /// <summary>
        /// Initializes a new instance of the TaldeviaDictionary class with the specified key and string list value.
        /// </summary>
        /// <param name="key"> Dictionary key of the first item in a new dictionary. </param>
        /// <param name="list"> Dictionary value of the first item in a new dictionary. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. -or- list is null. </exception>
        public TaldeviaDictionary(string key, List<string> list)
        {
            ThrowIf.ParamNull(key, "key");
            ThrowIf.ParamNull(list, "list");

            this.Dictionary = new Dictionary<string, object>();

            this.Add(key, list);
        }

        /// <summary>
        /// Initializes a new instance of the TaldeviaDictionary class with the specified key and dictionary value.
        /// </summary>
        /// <param name="key"> Dictionary key of the first item in a new dictionary. </param>
        /// <param name="taldeviaDictionary"> Dictionary value of the first item in a new dictionary. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. -or- taldeviaDictionary is null. </exception>
        public TaldeviaDictionary(string key, TaldeviaDictionary taldeviaDictionary)
        {
            ThrowIf.ParamNull(key, "key");
            ThrowIf.ParamNull(taldeviaDictionary, "taldeviaDictionary");

            this.Dictionary = new Dictionary<string, object>();

            this.Add(key, taldeviaDictionary);
        }

        /// <summary>
        /// Initializes a new instance of the TaldeviaDictionary class that is a deep copy of the
        /// specified TALDEVIA dictionary
        /// </summary>
        /// <param name="taldeviaDictionary"> The dictionary that is copied and added to this instance. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> taldeviaDictionary is null. </exception>
        public TaldeviaDictionary(TaldeviaDictionary taldeviaDictionary)
        {
            ThrowIf.ParamNull(taldeviaDictionary, "taldeviaDictionary");

            this.Dictionary = new Dictionary<string, object>();

            // Enumeration yields KeyValuePair<string, object> boxed as object; the foreach casts
            // each item.
            foreach (KeyValuePair<string, object> kvp in taldeviaDictionary)
            {
                if (kvp.Value == null)
                {
                    this.Dictionary.Add(kvp.Key, null);
                }
                else if (kvp.Value is string)
                {
                    // Strings are immutable, so sharing the reference is enough for a deep copy.
                    this.Dictionary.Add(kvp.Key, (string)kvp.Value);
                }
                else if (kvp.Value is TaldeviaDictionary)
                {
                    // Nested dictionaries are copied recursively, so changes to the copy never
                    // reach the source.
                    this.Dictionary.Add(kvp.Key, new TaldeviaDictionary((TaldeviaDictionary)kvp.Value));
                }
                else if (kvp.Value is List<string>)
                {
                    // A new list is made so later changes to either list are not shared; its
                    // strings are shared.
                    this.Dictionary.Add(kvp.Key, new List<string>((List<string>)kvp.Value));
                }
                else
                {
                    // Any other value type cannot be added through the public Add overloads, so it
                    // is rejected rather than shared.
                    throw new NotSupportedException();
                }
            }
        }

        #endregion Public & Internal Methods and Constructors

        #region Public & Protected Properties and Events

        /// <summary>
        /// Gets the underlying dictionary of this TaldeviaDictionary.
        /// </summary>
        internal IDictionary<string, object> Dictionary { get; }

        /// <summary>
        /// Gets the value at the specified key.
        /// </summary>
        [Obsolete("For debugging and unit test support only; use AsXxx(), GetXxx() and IsXxx() methods in shipping code.", false)]
        public object this[string key] => this.Dictionary[key];

        /// <summary>
        /// Gets the number of key-value pairs in this TaldeviaDictionary.
        /// </summary>
        public int Count => this.Dictionary.Count;

        #endregion Public & Protected Properties and Events

        #region Public & Protected Methods and Constructors

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator GetEnumerator() => this.Dictionary.GetEnumerator();

        /// <summary>
        /// Adds a null value on the specified key in this TaldeviaDictionary.
        /// </summary>
        /// <param name="key"> Dictionary key to add. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. </exception>
        /// <exception cref="ArgumentException"> This TaldeviaDictionary already contains the specified key. </exception>
        public void Add(string key)
        {
            ThrowIf.ParamNull(key, "key");

            // A null value is stored on purpose; the Is methods count null as matching every kind.
            this.Dictionary.Add(key, null);
        }

        /// <summary>
        /// Adds a string as a value on the specified key in this TaldeviaDictionary.
        /// </summary>
        /// <param name="key"> Dictionary key to add. </param>
        /// <param name="value"> Dictionary value of the item to add. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. -or- value is null. </exception>
        /// <exception cref="ArgumentException"> This TaldeviaDictionary already contains the specified key. </exception>
        public void Add(string key, string value)
        {
            ThrowIf.ParamNull(key, "key");
            ThrowIf.ParamNull(value, "value");

            this.Dictionary.Add(key, value);
        }

        /// <summary>
        /// Adds a list of strings as a value on the specified key in this TaldeviaDictionary.
        /// </summary>
        /// <param name="key"> Dictionary key to add. </param>
        /// <param name="list"> Dictionary value of the item to add. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. -or- list is null. </exception>
        /// <exception cref="ArgumentException"> This TaldeviaDictionary already contains the specified key. </exception>
        public void Add(string key, List<string> list)
        {
            ThrowIf.ParamNull(key, "key");
            ThrowIf.ParamNull(list, "list");

            this.Dictionary.Add(key, list);
        }

        /// <summary>
        /// Adds a TaldeviaDictionary as a value on the specified key in this TaldeviaDictionary.
        /// </summary>
        /// <param name="key"> Dictionary key to add. </param>
        /// <param name="taldeviaDictionary"> Dictionary value of the item to add. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. -or- taldeviaDictionary is null. </exception>
        /// <exception cref="ArgumentException"> This TaldeviaDictionary already contains the specified key. </exception>
        public void Add(string key, TaldeviaDictionary taldeviaDictionary)
        {
            ThrowIf.ParamNull(key, "key");
            ThrowIf.ParamNull(taldeviaDictionary, "taldeviaDictionary");

            this.Dictionary.Add(key, taldeviaDictionary);
        }

        /// <summary>
        /// Adds an existing dictionary as new keys and values on this TaldeviaDictionary.
        /// </summary>
        /// <param name="dictionary"> Dictionary to add. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> dictionary is null. </exception>
        /// <exception cref="ArgumentException" accessor="get"> This TaldeviaDictionary already contains one or more of the key names being added. </exception>
        public void Add(IDictionary<string, string> dictionary)
        {
            ThrowIf.ParamNull(dictionary, "dictionary");

            // Check for duplicate keys first, which will make the operation fail atomically if any.
            var duplicateKeys = this.Dictionary.Keys.Intersect(dictionary.Keys).ToArray();
            // Duplicates are checked before anything is added, so a failing call leaves this
            // dictionary unchanged.
            if (duplicateKeys.Length != 0)
            {
                // Duplicate keys are joined with the current culture's list separator, such as "a,
                // b".
                string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator + " ";
                throw new ArgumentException(
                    String.Format(
                        CultureInfo.CurrentCulture,
                        Resources.ContainsOneOrMoreDuplicateKeysArg1,
                        String.Join(separator, duplicateKeys)),
                    "dictionary");
            }

            foreach (var kvp in dictionary)
            {
                this.Dictionary.Add(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Gets the value associated with the specified key as a nested TaldeviaDictionary,
        /// or null if the value is not a TaldeviaDictionary.
        /// </summary>
        /// <param name="key"> Dictionary key to locate. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. </exception>
        public TaldeviaDictionary AsDictionary(string key)
        {
            ThrowIf.ParamNull(key, "key");

            // The indexer throws KeyNotFoundException for a missing key; only a present key of
            // another type returns null.
            return this.Dictionary[key] as TaldeviaDictionary;
        }

        /// <summary>
        /// Gets the value associated with the specified key as a string,
        /// or null if the value is not a string.
        /// </summary>
        /// <param name="key"> Dictionary key to locate. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. </exception>
        public string AsString(string key)
        {
            ThrowIf.ParamNull(key, "key");

            return this.Dictionary[key] as string;
        }

        /// <summary>
        /// Gets the value associated with the specified key as a list of strings,
        /// or null if the value is not a string list.
        /// </summary>
        /// <param name="key"> Dictionary key to locate. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. </exception>
        public List<string> AsStringList(string key)
        {
            ThrowIf.ParamNull(key, "key");

            return this.Dictionary[key] as List<string>;
        }

        /// <summary>
        /// Removes all keys and values from this TaldeviaDictionary.
        ///  </summary>
        public void Clear() => this.Dictionary.Clear();

        /// <summary>
        /// Determines whether this TaldeviaDictionary contains an element with the specified
        /// key.
        /// </summary>
        /// <param name="key"> Dictionary key to locate. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. </exception>
        public bool ContainsKey(string key)
        {
            ThrowIf.ParamNull(key, "key");

            return this.Dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Gets the value associated with the specified key as a nested TALDEVIA dictionary.
        /// </summary>
        /// <param name="key"> Dictionary key to locate. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. </exception>
        /// <exception cref="InvalidOperationException"> This TaldeviaDictionary contains the specified key but its value is not a TALDEVIA dictionary. </exception>
        public TaldeviaDictionary GetDictionary(string key)
        {
            ThrowIf.ParamNull(key, "key");

            object value = this.Dictionary[key];
            // A stored null passes this check and is returned as null.
            if (value != null && !(value is TaldeviaDictionary))
            {
                throw new InvalidOperationException(
                    String.Format("TaldeviaDictionary[\"{0}\"] value type is: {1}; Expected type was: Dictionary", key, Type(value)));
            }

            return (TaldeviaDictionary)value;
        }

        /// <summary>
        /// Gets the value associated with the specified key as a string.
        /// </summary>
        /// <param name="key"> Dictionary key to locate. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. </exception>
        /// <exception cref="InvalidOperationException"> This TaldeviaDictionary contains the specified key but its value is not a string. </exception>
        public string GetString(string key)
        {
            ThrowIf.ParamNull(key, "key");

            object value = this.Dictionary[key];
            if (value != null && !(value is string))
            {
                throw new InvalidOperationException(
                    String.Format("TaldeviaDictionary[\"{0}\"] value type is: {1}; Expected type was: String", key, Type(value)));
            }

            return (string)value;
        }

        /// <summary>
        /// Gets the value associated with the specified key as a string list.
        /// </summary>
        /// <param name="key"> Dictionary key to locate. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. </exception>
        /// <exception cref="InvalidOperationException"> This TaldeviaDictionary contains the specified key but its value is not a string list. </exception>
        public List<string> GetStringList(string key)
        {
            ThrowIf.ParamNull(key, "key");

            object value = this.Dictionary[key];
            if (value != null && !(value is List<string>))
            {
                throw new InvalidOperationException(
                    String.Format("TaldeviaDictionary[\"{0}\"] value type is: {1}; Expected type was: StringList", key, Type(value)));
            }
            return (List<string>)value;
        }

        /// <summary>
        /// Checks if the value assoicated with the specified key and a nested
        /// TaldeviaDictionary or null.
        /// </summary>
        /// <param name="key"> Dictionary key to locate. </param>
        /// <returns> True if the value associated with the specified key is null or a nested
        /// TaldeviaDictionary, otherwise false. </returns>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. </exception>
        public bool IsDictionary(string key)
        {
            ThrowIf.ParamNull(key, "key");

            object value = this.Dictionary[key];
            // Null counts as every kind, so IsDictionary, IsString and IsStringList can all be
            // true for one key.
            return value == null || value is TaldeviaDictionary;
        }

        /// <summary>
        /// Checks if the value assoicated with the specified key is null.
        /// </summary>
        /// <param name="key"> Dictionary key to locate. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. </exception>
        public bool IsNull(string key)
        {
            ThrowIf.ParamNull(key, "key");

            return this.Dictionary[key] == null;
        }

        /// <summary>
        /// Checks if the value assoicated with the specified key is a string or null.
        /// </summary>
        /// <param name="key"> Dictionary key to locate. </param>
        /// <returns> True if the value associated with the specified key is null or a string,
        /// otherwise false. </returns>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. </exception>
        public bool IsString(string key)
        {
            ThrowIf.ParamNull(key, "key");

            object value = this.Dictionary[key];
            return value == null || value is string;
        }

        /// <summary>
        /// Checks if the value assoicated with the specified key is a string list or null.
        /// </summary>
        /// <param name="key"> Dictionary key to locate. </param>
        /// <returns> True if the value associated with the specified key is null or a string list,
        /// otherwise false. </returns>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. </exception>
        public bool IsStringList(string key)
        {
            ThrowIf.ParamNull(key, "key");

            object value = this.Dictionary[key];
            return value == null || value is List<string>;
        }

        /// <summary>
        /// Removes the value with the specified key from this TaldeviaDictionary.
        /// </summary>
        /// <param name="key"> Dictionary key to locate. </param>
        public bool Remove(string key) => this.Dictionary.Remove(key);

        /// <summary>
        /// Returns the kind of the specified value.
        /// </summary>
        public static ValueType Type(object value)
        {
            if (value == null)
                return ValueType.Null;
            if (value is TaldeviaDictionary)
                return ValueType.Dictionary;
            if (value is string)
                return ValueType.String;
            if (value is List<string>)
                return ValueType.StringList;
            // Values added through the raw Dictionary property can have other types; they report
            // Other.
            return ValueType.Other;
        }

        /// <summary>
        /// Specifies the type of a key-value pair in a TaldeviaDictionary.
        /// </summary>
        public enum ValueType
        {
            /// <summary>
            /// null.
            /// </summary>
            Null,

            /// <summary>
            /// A string value.
            /// </summary>
            String,

            /// <summary>
            /// A list of strings value.
            /// </summary>
            StringList,

            /// <summary>
            /// A TaldeviaDictionary value.
            /// </summary>
            Dictionary,

            /// <summary>
            /// Some other value.
            /// </summary>
            Other
        }

        #endregion Public & Protected Methods and Constructors
    }
}
