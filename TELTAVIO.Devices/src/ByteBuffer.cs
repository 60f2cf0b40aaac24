using System;
using System.Collections.Generic;
using System.Linq;

namespace TELTAVIO.Devices
{
  /// <summary>
  /// Byte-Liste, deren ändernde Zugriffe über
  /// SyncRoot synchronisiert werden.
  /// </summary>
  public class ByteBuffer : IList<byte>
  {
    /// <summary>
    /// When created with the list constructor, this is the caller's list. Writes made directly
    /// through that list bypass SyncRoot.
    /// </summary>
    private List<byte> list;

    /// <summary>
    /// Synchronisationsobjekt des Puffers
    /// </summary>
    public readonly object SyncRoot = new object();

    /// <summary>
    /// Erstellt ein neues, leeres ByteBuffer-Objekt.
    /// </summary>
    public ByteBuffer()
    {
      this.list = new List<byte>();
    }

    /// <summary>
    /// Erstellt ein neues, leeres ByteBuffer-Objekt.
    /// </summary>
    /// <param name="capacity">Anfangskapazität</param>
    public ByteBuffer( int capacity )
    {
      this.list = new List<byte>( capacity );
    }

    /// <summary>
    /// Erstellt ein ByteBuffer-Objekt über der angegebenen Liste.
    /// </summary>
    /// <param name="owner">Zugrunde liegende Liste</param>
    public ByteBuffer( List<byte> owner )
    {
      // No copy is made and null is not checked, so a null owner fails only on first use.
      this.list = owner;
    }

    /// <summary>
    /// Liefert den Wert an der angegebenen Position zurück.
    /// </summary>
    /// <param name="index">Index</param>
    public byte this[int index]
    {
      get
      {
        // Reads are not locked. A read running alongside a locked write can see the list
        // mid-change or throw.
        byte ret = this.list[index];
        return ret;
      }
      set
        {
          // Locking covers writes only. For a read-then-write sequence, callers must hold SyncRoot
          // around the whole sequence.
          lock ( this.SyncRoot )
          {
            this.list[index] = value;
          }
        }
    }

    /// <summary>
    /// Liefert in der Anzahl der Einträge zurück.
    /// </summary>
    public int Count
    {
      // Not locked, so the count can be stale by the time it is used.
      get { return this.list.Count; }
    }

    /// <summary>
    /// Liefert einen Wert zurück, ob der Puffer schreibgeschützt ist. 
    /// Er ist nie schreibgeschützt.
    /// </summary>
    public bool IsReadOnly
    {
      get { return false; }
    }

    /// <summary>
    /// Fügt angegebenes Element am Ende des Puffers hinzu.
    /// </summary>
    /// <param name="item">Element</param>
    public void Add( byte item )
    {
      lock ( this.SyncRoot )
      {
        this.list.Add( item );
      }
    }

    /// <summary>
    /// Fügt am Ende des Puffers angegebenen Elemente der Reihenfolge nach hinzu.
    /// </summary>
    /// <param name="items">Elemente</param>
    public void AddRange( IEnumerable<byte> items )
    {
      lock ( this.SyncRoot )
      {
        this.list.AddRange( items );
      }
    }

    /// <summary>
    /// Copies items[startIndex] through items[startIndex + length - 1], for example (buf, 2, 3)
    /// adds indices 2, 3 and 4. With length 0 or less nothing is added. A range past the array end
    /// throws midway, leaving the bytes before it already added.
    /// </summary>
    public void AddRange( byte[] items, int startIndex, int length )
    {
      lock ( this.SyncRoot )
      {
        // Adding startIndex and length can overflow int for huge values.
        int endIndex = startIndex + length;
        for ( int i = startIndex; i < endIndex; i++ )
        {
          this.list.Add( items[i] );
        }
      }
    }

    /// <summary>
    /// Entfernt das erste in der Liste angegebene Element.
    /// </summary>
    /// <param name="item">Element</param>
    /// <returns>Liefert true, wenn das Element gefunden wurde, andernfalls false zurück.</returns>
    public bool Remove( byte item )
    {
      // Removes only the first matching byte value, not every occurrence.
      bool ret;
      lock ( this.SyncRoot )
      {
        ret = this.list.Remove( item );
      }
      return ret;
    }

    /// <summary>
    /// Entfernt das Element an der angegebenen Position.
    /// </summary>
    /// <param name="index">Position</param>
    public void RemoveAt( int index )
    {
      lock ( this.SyncRoot )
      {
        this.list.RemoveAt( index );
      }
    }

    /// <summary>
    /// Entfernt die angegebene Anzahl der Elemente ab der angegebenen Position.
    /// </summary>
    /// <param name="index">Position</param>
    /// <param name="count">Anzahl</param>
    public void RemoveAt( int index, int count )
    {
      // Removes at the same index each pass because the later bytes shift down, so (2, 3) removes
      // the original indices 2, 3 and 4. Running past the end throws after some bytes are already
      // removed. This takes O(count·n) time.
      lock ( this.SyncRoot )
      {
        for ( int i = 0; i < count; i++ )
        {
          this.list.RemoveAt( index );
        }
      }
    }


    /// <summary>
    /// Löscht alle Elemente.
    /// </summary>
    public void Clear()
    {
      lock ( this.SyncRoot )
      {
        this.list.Clear();
      }
    }

    /// <summary>
    /// Not locked, like the indexer getter.
    /// </summary>
    public bool Contains( byte item )
    {
      bool ret = this.list.Contains( item );
      return ret;
    }

    public int IndexOf( byte item )
    {
      int ret = this.list.IndexOf( item );
      return ret;
    }

    public void Insert( int index, byte item )
    {
      lock ( this.SyncRoot )
      {
        this.list.Insert( index, item );
      }

    }

    public void CopyTo( byte[] array, int arrayIndex )
    {
      lock ( this.SyncRoot )
      {
        this.list.CopyTo( array, arrayIndex );
      }
    }

    /// <summary>
    /// Copies count bytes from list[offset] into array[arrayIndex]. There is no pre-check, so an
    /// out-of-range index throws after part of the copy is done.
    /// </summary>
    public void CopyTo( byte[] array, int arrayIndex, int offset, int count )
    {
      lock ( this.SyncRoot )
      {
        for ( int i = 0; i < count; i++ )
        {
          array[arrayIndex + i] = this.list[offset + i];
        }
      }
    }

    /// <summary>
    /// The snapshot is taken under the lock, so it is consistent even while other threads add or
    /// remove bytes.
    /// </summary>
    public byte[] ToArray()
    {
      byte[] ret;
      lock ( this.SyncRoot )
      {
        ret = this.list.ToArray();
      }
      return ret;
    }

    /// <summary>
    /// The enumerator is not locked. A locked write during enumeration makes the List enumerator
    /// throw InvalidOperationException; copy with ToArray first if others may write.
    /// </summary>
    public IEnumerator<byte> GetEnumerator()
    {
      return this.list.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return this.list.GetEnumerator();
    }
  }
}
