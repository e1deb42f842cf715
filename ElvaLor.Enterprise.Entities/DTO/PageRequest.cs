/*
 * Data carriers for paged and incremental reads, holding page positions, counts, a long-operation
 * Guid, a starting id and table flags. Only IntegratedEventsRequest has behavior, a Clone method.
 */
using System;
using System.Collections.Generic;

namespace ElvaLor.Enterprise.Entities.DTO
{
    public class PagingInfo
    {
        public int MaxID;
        public int Count;
    }

    public class PageRequest
    {
        public int MaxID;
        public int PageIndex;
        public int PageSize;
    }

    public class EventsPageRequest : PageRequest
    {
        public IEnumerable<Guid> Clients;
    }

    public class EventsRequest
    {
        public Guid LongOpID;
        public int FromId;
        public int Count;
    }

    public class IntegratedEventsRequest : ICloneable
    {
        public bool EventsTable;
        public bool SecurityEventsTable;
        public bool EventLogsTable;

        public Guid LongOpID;
        public int FromId;
        public int Count;

        /// <summary>
        /// Copies all six fields into a new object. Every field is a bool, Guid or int value type,
        /// so the copy shares nothing with the original.
        /// </summary>
        public object Clone()
        {
            return new IntegratedEventsRequest
            {
                EventsTable = EventsTable,
                SecurityEventsTable = SecurityEventsTable,
                EventLogsTable = EventLogsTable,

                LongOpID = LongOpID,
                FromId = FromId,
                Count = Count
            };
        }
    }
}
