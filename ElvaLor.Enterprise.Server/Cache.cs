using System.Collections.Generic;
using System.Threading;

namespace ElvaLor.Enterprise.Server
{
	/// <summary>
	/// Кеш, обеспечивающий доступ для записи или чтения в произвольный промежуток времени
	/// </summary>
	/// <typeparam name="KeyType">Тип ключа</typeparam>
	/// <typeparam name="ValueType">Тип значения</typeparam>
	public class Cache<KeyType, ValueType> where KeyType: notnull
	{
		/// <summary>
		/// Таблица кеширования
		/// </summary>
		private Dictionary<KeyType, ValueType> innerCache = new Dictionary<KeyType, ValueType>();
		/// <summary>
		/// Слим замок для чтения/записи в кеширование
		/// </summary>
		private ReaderWriterLockSlim rwLock = new ReaderWriterLockSlim();
		
		/// <summary>
		/// Добавляет значение в кеширование
		/// </summary>
		/// <param name="key">Ключ</param>
		/// <param name="val">Значение</param>
		public void Add(KeyType key, ValueType val)
		{
			try
			{
				// Writes are exclusive. Adding an existing key overwrites its value.
				rwLock.EnterWriteLock();
				innerCache[key] = val;
			}
			finally
			{
				rwLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Читает значение из кеширования
		/// </summary>
		/// <param name="key">Ключ</param>
		/// <returns>Значение</returns>
		public ValueType Read(KeyType key)
		{
			try
			{
				// Many readers may hold the lock at once. A missing key throws
				// KeyNotFoundException.
				rwLock.EnterReadLock();
				return innerCache[key];
				
			}
			finally
			{
				rwLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Удаляет указанное значение из кеширования
		/// </summary>
		/// <param name="key">Ключ</param>
		public void Delete(KeyType key)
		{
			try
			{
				rwLock.EnterWriteLock();
				// Removing a key that is absent does nothing.
				innerCache.Remove(key);
			}
			finally
			{
				rwLock.ExitWriteLock();
			}
		}
		
	}
	
}
