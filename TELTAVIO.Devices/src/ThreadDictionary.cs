namespace TELTAVIO.Devices {
   using System;
   using System.Collections;
   using System.Collections.Generic;

   // Improve dictionary class performance in a multi-threaded <see cref="Dictionary`2"/> scenario.
   public class ThreadDictionary<TKey, TValue> : IDictionary<TKey, TValue> {
      // Variables definition region.
      #region Private Variables

      private Dictionary<TKey, TValue> d;   // first dictionary

      /// <summary>
      /// A private lock object lets outside code never lock the same monitor as this class.
      /// </summary>
      private readonly object syncRoot = new object();

      #endregion

      // Constructor region.
      #region Constructors

      /// <summary> Optimized collection, thread-safe dictionary.</summary>
      /// <remarks> Remove and Remove Range thread safe parity with <see cref="List`1"/> is missing.</remarks>
      ///  <remarks> Improve dictionary class performance in a multi-threaded scenario by adding read/write thread locker.</remarks>
      public ThreadDictionary() {
         // The empty constructor creates and owns its own dictionary.
         d = new Dictionary<TKey, TValue>();
      }

      /// <summary> Constructor</summary>
      /// <param name="d" >the dictionary</param>
      public ThreadDictionary(Dictionary<TKey, TValue> d) {
         // The given dictionary is wrapped, not copied. Any code still holding it can change it
         // without taking this lock.
         this.d = d;
      }

      #endregion

    #region IDictionary
    /// <summary> adds</summary>
    /// <param name="key">the key</param>
    /// <param name="value">the value</param>
    /// <exception cref="ArgumentNullException"><paramref name="key"/> is null.</exception>
    /// <exception cref="ArgumentException">An element with the same key already exists in the <see cref="IDictionary`2"/>.</exception>
    /// <exception cref="NotSupportedException">The <see cref="IDictionary`2"/> is read-only.</exception>
    public void Add(TKey key, TValue value) {
         // Writes are serialized on syncRoot; Dictionary throws ArgumentException when the key is
         // already present.
         lock(syncRoot) {	// Enter synchronization block
            d.Add(key, value);
         } // Exit synchronization block
      }

      /// <summary> Determines whether the <see cref="IDictionary`2"/> contains the specified key.</summary>
      /// <param name="key">The key.</param>
      /// <returns>true if the <see cref="IDictionary`2"/> contains an Element with the specified key; otherwise, false.</returns>
      /// <exception cref="ArgumentNullException"><paramref name="key"/> is null.</exception>
      public bool ContainsKey(TKey key) {
         // This read takes the lock, so it cannot run at the same time as a write.
         lock(syncRoot) {	// Enter synchronization block
            return d.ContainsKey(key);
         } // Exit synchronization block
      }

      #region ICollection<TKey> Members

      /// <summary> Gets an <see cref="ICollection`1"/> containing the keys of the <see cref="IDictionary`2"/>.</summary>
      /// <returns><see cref="ICollection`1"/> The <see cref="ICollection`1"/> contain which have the keys of the <see cref="IDictionary`2"/>.</returns>
      public System.Collections.Generic.ICollection<TKey> Keys {
         get {
            lock(syncRoot) { // Enter synchronization block
               // A copy taken under the lock, so enumerating it later needs no lock.
               return new List<TKey>(d.Keys).AsReadOnly();
            } // Exit synchronization block
         }
      }

      #endregion

      /// <summary> Removes the element with the specified key from the <see cref="IDictionary`2"/>.</summary>
      /// <param name="key">The key.</param>
      /// <returns> true if the element is successfully removed; otherwise false.  This method also returns false if <paramref name="key"/> was not found in the original <see cref="IDictionary`2"/>.</returns>
      /// <exception cref="ArgumentNullException"><paramref name="key"/> is null.</exception>
      /// <exception cref="NotSupportedException">The <see cref="IDictionary`2"/> is read-only.</exception>
      public bool Remove(TKey key) {
         lock(syncRoot) {	// Enter synchronization block
            return d.Remove(key);
         } // Exit synchronization block
      }

      /// <summary> Gets the value associated with the specified key.</summary>
      /// <param name="key">The key whose value to get.</param>
      /// <param name="value">When this method returns, the value associated with the specified key, if the key is found; otherwise, the default value for the type of the value parameter. This parameter is passed uninitialized. </param>
      /// <returns> true if the object that implements <see cref="IDictionary`2"/> contains an element with the specified key; otherwise, false.</returns>
      /// <exception cref="ArgumentNullException"><paramref name="key"/> is null.</exception>
      public bool TryGetValue(TKey key, out TValue value) {
         lock(syncRoot) {	// Enter synchronization block
            return d.TryGetValue(key, out value);
         } // Exit synchronization block
      }

      /// <summary> Gets an <see cref="System.Collections.Generic.ICollection`1"/> containing the values in the <see cref="IDictionary`2"/>.</summary>
      /// <returns> An <see cref="ICollection`1"/> containing the values in the object that implements <see cref="IDictionary`2"/>.</returns>
      public System.Collections.Generic.ICollection<TValue> Values {

         get {
            lock(syncRoot) {	// Enter synchronization block
               // As with Keys, a copy taken under the lock is returned.
               return new List<TValue>(d.Values).AsReadOnly();
            } // Exit synchronization block
         }
      }

      /// <summary> Gets or sets the <typeparamref name="TValue"/> with the specified key.</summary>
      public TValue this[TKey key] {
         get {
            // The getter reads under the lock and throws KeyNotFoundException for a missing key;
            // TryGetValue reads under the lock.
            lock(syncRoot) {	// Enter synchronization block
               return d[key];
            } // Exit synchronization block
         }

         set {
            lock(syncRoot) {	// Enter synchronization block
               // Setting a value adds the key or overwrites it, and never throws for a duplicate
               // key.
               d[key] = value;
            } // Exit synchronization block
         }
      }
      #endregion

      #region ICollection<KeyValuePair<TKey,TValue>> Members

      /// <summary> Adds an item to the <see cref="ICollection`1"/>.</summary>
      /// <param name="item">The object to add.</param>
      /// <exception cref="NotSupportedException">The <see cref="ICollection`1"/> is read-only.</exception>
      public void Add(KeyValuePair<TKey, TValue> item) {
         lock(syncRoot) {	// Enter synchronization block
            ((ICollection<KeyValuePair<TKey, TValue>>) d).Add(item);
         } // Exit synchronization block
      }

      /// <summary> Removes all items from the <see cref="ICollection`1"/>.</summary>
      /// <exception cref="NotSupportedException">The <see cref="ICollection`1"/> is read-only.</exception>
      public void Clear() {
         lock(syncRoot) {	// Enter synchronization block
            d.Clear();
         } // Exit synchronization block
      }

      /// <summary> Determines whether the <see cref="ICollection`1"/> contains a specific value.</summary>
      /// <param name="item">The <see cref="KeyValuePair`2"/> value structure to locate in the <see cref="ICollection`1"/>.</param>
      /// <returns>true if <paramref name="item"/> is found in the <see cref="ICollection`1"/>; otherwise, false.</returns>
      public bool Contains(KeyValuePair<TKey, TValue> item) {
         // Contains compares both the key and the value, and runs under the lock.
         lock(syncRoot) {	// Enter synchronization block
            return ((ICollection<KeyValuePair<TKey, TValue>>)d).Contains(item);
         } // Exit synchronization block
      }

      /// <summary> Copies the elements of the <see cref="ICollection`1"/> to an <see cref="Array"/>, starting at a specific <see cref="Array"/> index.</summary>
      /// <param name="array">The <see cref="Array"/> that is the destination of the elements copied from <see cref="ICollection`1"/>. The <see cref="Array"/> must have zero-based indexing.</param>
      /// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
      /// <exception cref="ArgumentNullException"><paramref name="array"/> is null. </exception>
      /// <exception cref="ArgumentOutOfRangeException"><paramref name="arrayIndex"/> is less than 0. </exception>
      /// <exception cref="ArgumentException">The array is multidimensional. -or-The number of elements in the source <see cref="ICollection`1"/> is greater than the available space from <paramref name="arrayIndex"/> to the end of the destination <paramref name="array"/>. -or-Type <see cref="KeyValuePair`2"/> cannot be cast automatically to the type of the destination array. </exception>
      public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) {
         lock(syncRoot) {	// Enter synchronization block
            ((ICollection<KeyValuePair<TKey, TValue>>)d).CopyTo(array, arrayIndex);
         } // Exit synchronization block
      }

      /// <summary> Gets the number of elements contained in the <see cref="ICollection`1"/>.</summary>
      /// <returns> The number of elements contain in the <see cref="ICollection`1"/>.</returns>
      public int Count {
         get {
            // Count is read without the lock, so it can be out of date by the time the caller uses
            // it.
            return d.Count;
         }
      }

      /// <summary> Gets a value indicating whether the <see cref="ICollection`1"/> is read-only.</summary>
      /// <returns>true if the <see cref="ICollection`1"/> is read-only; otherwise, false.</returns>
      public bool IsReadOnly {
         get {
            return false;
         }
      }

      /// <summary> Removes an element from the <see cref="ICollection`1"/>.</summary>
      /// <param name="item">The <see cref="KeyValuePair`2"/> object to remove.</param>
      /// <returns>true if <paramref name="item"/> was successfully removed from the <see cref="ICollection`1"/>; otherwise, false. This method also returns false if <paramref name="item"/> is not found in the original <see cref="ICollection`1"/>.</returns>
      /// <exception cref="NotSupportedException">The <see cref="ICollection`1"/> is read-only. </exception>
      public bool Remove(KeyValuePair<TKey, TValue> item) {
         lock(syncRoot) {	// Enter synchronization block
            return ((ICollection<KeyValuePair<TKey, TValue>>)d).Remove(item);
         } // Exit synchronization block
      }

      /// <summary> Returns an enumerator that iterates through the collection.</summary>
      /// <remarks>The enumeration is not synchronized.</remarks>
      /// <returns>A <see cref="T:System.Collections.Generic.IEnumerator`1"></see> that can be used to iterate through the collection.</returns>
      public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() {
         // The enumerator belongs to the inner dictionary, so any write made while enumerating
         // makes it throw InvalidOperationException.
         return ((IEnumerable<KeyValuePair<TKey, TValue>>)d).GetEnumerator();
      }

      #endregion

      #region IEnumerable Members

      /// <summary> Returns an enumerator that iterates through a collection.</summary>
      /// <returns>An <see cref="T:System.Collections.IEnumerator"></see> object that can be used to iterate through the collection.</returns>
      IEnumerator IEnumerable.GetEnumerator() {
         return ((IEnumerable)d).GetEnumerator();
      }

      #endregion

   } // class ThreadDictionary.
}
