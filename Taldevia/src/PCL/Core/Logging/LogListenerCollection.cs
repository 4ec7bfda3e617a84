using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Taldevia.PCL.Common;

namespace Taldevia.PCL.Core.Logging
{
	/// <summary>
	/// This class holds a collection of logging listeners.
	/// </summary>
	internal sealed class LogListenerCollection : ICollection<ILogListener>
	{
		// ************************************************************************************************
		// Properties.                                                                      [public, instance]
		// ************************************************************************************************

		/// <summary>
		/// Allows access to this collection as a name-indexed list of log listeners.
		/// </summary>
		/// <param name="name">The name associated with the log listener within this collection.</param>
		/// <returns>The log listener with the specified name, or null if no such listener exists.</returns>
		public ILogListener this[string name]
		{
			// A null name returns null because ConcurrentDictionary throws on a null key. A
			// missing name also returns null rather than throwing.
			get
			{
				// Look for the requested log listener.
				return ((name != null) && _logListeners.TryGetValue(name, out ILogListener logListener)) ? logListener : null;
			}
		}

		// ************************************************************************************************
		// Properties.                                                              [public, instance, partial]
		// ************************************************************************************************

		/// <summary>
		/// Gets the number of log listeners currently in this collection.
		/// </summary>
		public int Count => _logListeners.Count;

		/// <summary>
		/// Indicates whether the collection is read-only, always false.
		/// </summary>
		public bool IsReadOnly => false;

		// ************************************************************************************************
		// Methods.                                                                 [public, instance, partial]
		// ************************************************************************************************

		/// <summary>
		/// Adds a new log listener to the collection.
		/// </summary>
		/// <param name="item">The log listener to add.</param>
		/// <remarks>If the log listener is already in the collection, an exception is thrown.</remarks>
		public void Add(ILogListener item)
		{
			// Listeners are keyed by their Name, so two listeners with the same name cannot both
			// be held. A listener whose Name is null makes the dictionary throw
			// ArgumentNullException.
			ThrowIf.ParamNull(item, nameof(item));
			// TryAdd is atomic, so when two threads add the same name at once, exactly one
			// succeeds and the other gets this exception.
			if (!_logListeners.TryAdd(item.Name, item))
				throw new ArgumentException("A listener named '" + item.Name + "' is already in the collection", nameof(item));
		}

		/// <summary>
		/// Removes all log listeners from the collection.
		/// </summary>
		public void Clear()
		{
			// Clearing is atomic with respect to other dictionary operations, but an enumeration
			// that is already running keeps its own snapshot.
			_logListeners.Clear();
		}

		/// <summary>
		/// Indicates whether a specified log listener instance is in this collection.
		/// </summary>
		/// <param name="item">The log listener instance.</param>
		/// <returns>True if the log listener instance is in this collection, false otherwise.</returns>
		public bool Contains(ILogListener item) =>
			((item != null) && _logListeners.ContainsKey(item.Name));

		/// <summary>
		/// Copies all elements of the current Collection<ILogListener> to the specified Collection.
		/// </summary>
		/// <param name="array">The one-dimensional Collection that is the destination of the elements.</param>
		/// <param name="arrayIndex">A 32-bit integer that represents the index into array at which copying should begin.</param>
		public void CopyTo(ILogListener[] array, int arrayIndex)
		{
			// Values is a snapshot taken at this moment. The copy throws if the array is too small
			// from arrayIndex onward, and the count can differ from an earlier read of Count.
			_logListeners.Values.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Removes a specific log listener from the current collection.
		/// </summary>
		/// <param name="item">A log message listener.</param>
		/// <returns>True if the item was successfully removed, false otherwise.</returns>
		public bool Remove(ILogListener item)
		{
			// Removal is done by the item's Name, so any listener registered under that name is
			// removed. A null item returns false instead of throwing.
			return (item != null) && _logListeners.TryRemove(item.Name, out ILogListener logListener);
		}

		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>An IEnumerator that can be used to iterate through the collection.</returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			// This enumerates a snapshot of the values, so adding or removing listeners during the
			// loop neither throws nor changes what is visited.
			return _logListeners.Values.GetEnumerator();
		}
		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>An IEnumerator that can be used to iterate through the collection.</returns>
		public IEnumerator<ILogListener> GetEnumerator()
		{
			// This enumerates a snapshot of the values, so adding or removing listeners during the
			// loop neither throws nor changes what is visited.
			return _logListeners.Values.GetEnumerator();
		}

		/// <summary>
		/// Indicates whether a listener of a specified name exists in this collection.
		/// </summary>
		/// <param name="name">The name of the log listener.</param>
		/// <returns>True if a log message with this name is in this collection, false otherwise.</returns>
		public bool Contains(string name)
		{
			// This relies on the indexer, so a null name returns false instead of throwing.
			return this[name] != null;
		}

		/// <summary>
		/// Removes the log listener with a specific name from the current collection.
		/// </summary>
		/// <param name="name">The name of the log listener.</param>
		/// <returns>True if the item was found and successfully removed, false otherwise.</returns>
		public bool Remove(string name)
		{
			// The null guard avoids ConcurrentDictionary's ArgumentNullException. A null or
			// unknown name just returns false.
			return (name != null) && _logListeners.TryRemove(name, out ILogListener logListener);
		}

		// ************************************************************************************************
		// Fields												                                        [private, instance]
		// ************************************************************************************************

		#region Fields

		// Use a concurrent dictionary to hold the collection of log listeners.
		readonly ConcurrentDictionary<string, ILogListener> _logListeners = new ConcurrentDictionary<string, ILogListener>();

		#endregion
	}
}
