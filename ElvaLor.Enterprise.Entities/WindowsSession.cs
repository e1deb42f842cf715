/*
 * A session tied to one account and one client by foreign key, with its start and last activity
 * times.
 */
using System;

namespace ElvaLor.Enterprise.Entities
{
	public class WindowsSession
	{
		public long Id { get; set; }
		public int AccountId { get; set; }
		public virtual Account Account { get; set; }
		public int ClientId { get; set; }
		public virtual Client Client { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime LastActivityTime { get; set; }
	}
}
