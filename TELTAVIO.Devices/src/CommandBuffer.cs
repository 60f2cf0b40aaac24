/*
 * Wraps a List of DataLoggerCommand as an IList and takes a private lock around each member that
 * changes the list and around ToArray. The indexer getter, Count, Contains, IndexOf, CopyTo and
 * enumeration read the list without that lock, so only the locked members are serialized against
 * one another.
 */
using System;
using System.Collections.Generic;

namespace TELTAVIO.Devices
{
	public class CommandBuffer : IList<DataLoggerCommand>
	{
		private List<DataLoggerCommand> list;
		private readonly object syncRoot = new object();

		public CommandBuffer()
		{
			list = new List<DataLoggerCommand>();
		}
		public CommandBuffer(int capacity)
		{
			list = new List<DataLoggerCommand>(capacity);
		}
		/// <summary>
		/// Keeps the passed list itself rather than a copy, so the caller's reference and the
		/// buffer share one list, and changes made through that reference take no lock.
		/// </summary>
		public CommandBuffer(List<DataLoggerCommand> owner)
		{
			list = owner;
		}

		public DataLoggerCommand this[int index]
		{
			get
			{
				return list[index];
			}
			set
			{
				lock (syncRoot)
					list[index] = value;
			}
		}

		public int Count
		{
			get
			{
				return list.Count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public void Add(DataLoggerCommand item)
		{
			lock (syncRoot)
				list.Add(item);
		}

		public void AddRange(IEnumerable<DataLoggerCommand> items)
		{
			lock (syncRoot)
				list.AddRange(items);
		}

		public bool Remove(DataLoggerCommand item)
		{
			bool result;
			lock (syncRoot)
				result = list.Remove(item);

			return result;
		}

		public void RemoveAt(int index)
		{
			lock (syncRoot)
				list.RemoveAt(index);
		}

		public void Clear()
		{
			lock (syncRoot)
				list.Clear();
		}

		public bool Contains(DataLoggerCommand item)
		{
			return list.Contains(item);
		}

		public int IndexOf(DataLoggerCommand item)
		{
			return list.IndexOf(item);
		}

		public void Insert(int index, DataLoggerCommand item)
		{
			lock (syncRoot)
				list.Insert(index, item);
		}

		public void CopyTo(DataLoggerCommand[] array, int arrayIndex)
		{
			list.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Copies under the lock, so the snapshot cannot overlap a locked Add, Insert or Remove;
		/// later changes do not reach the returned array.
		/// </summary>
		public DataLoggerCommand[] ToArray()
		{
			DataLoggerCommand[] result = null;
			lock (syncRoot)
				result = list.ToArray();

			return result;
		}

		public IEnumerator<DataLoggerCommand> GetEnumerator()
		{
			return list.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}
}
