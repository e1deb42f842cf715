/*
 * Carries events for a set of client Guids within a time frame, with id bounds, an offset, a count
 * and flags for paging; it has no logic.
 */
using System;
using System.Collections.Generic;
using ElvaLor.Enterprise.Entities.DTO;

namespace ElvaLor.Enterprise.Entities.DTO

   
{
     public class EventsDTO
    {
        public IEnumerable<Guid> Clients;
        public TimeSpan TimeFrame;
        public IEnumerable<FullEvent> Events;

        public int minId;
        public int maxId;
        public int offset;

        public int chachedCount;
        public bool update;
        public bool haveMore;
    }
}
