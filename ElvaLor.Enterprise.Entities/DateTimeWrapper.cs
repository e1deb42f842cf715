using System;

namespace ElvaLor.Enterprise.Entities
{
    /// <summary>
    /// Обертка для отсчетов времени, нужна для хранения смещения от UTC
    /// </summary>
    public struct DateTimeWrapper : IComparable
    {
        /// <summary>
        /// Время UTC
        /// </summary>
        public DateTimeOffset Time { get; set; }

        /// <summary>
        /// Если смещение клиента не было синхронизировано с сервером, 
        /// то эта переменная определяет что надо использовать смещение
        /// клиента, который отдал секьюрное событие
        /// </summary>
        public bool IsOffsetSpecified { get; set; }

        /// <summary>
        /// Ordering uses only Time. DateTimeOffset compares UTC instants, so the offset and
        /// IsOffsetSpecified play no part. A null argument or one of another type throws
        /// ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            var dateTimeWrapper = obj as DateTimeWrapper?;
            if (dateTimeWrapper == null)
                throw new ArgumentException("obj is not DateTimeWrapper");
            return Time.CompareTo(dateTimeWrapper.Value.Time);
        }
    }
}
