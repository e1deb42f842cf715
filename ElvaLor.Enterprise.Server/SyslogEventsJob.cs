namespace ElvaLor.Enterprise.Server
{
	using ElvaLor.Enterprise.Entities;
	using ElvaLor.Enterprise.Server.Helpers;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Microsoft.EntityFrameworkCore;

	using NLog;

	/// <summary>
	/// Forwards new events, security events and Windows event-log records to the syslog collector
	/// named in the server settings (SyslogHost, SyslogPort, SyslogProtocol). Each kind is sent
	/// only while its Syslog*Enabled setting is "1"; the records with an ID above the kind's stored
	/// last ID go out in ID order, at most <see cref="BatchSize"/> per run, and the last ID sent is
	/// then stored, so a backlog is worked off over the following runs.
	/// </summary>
	internal class SyslogEventsJob : IJob
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Most records of each kind sent in one run.
		/// </summary>
		private const int BatchSize = 1000;

		/// <summary>
		/// Reads the settings afresh and sends what is new. Each kind is handled on its own, so a
		/// failure in one leaves the others (and their stored last IDs) unaffected.
		/// </summary>
		public void Do()
		{
			// Lazy loading is off, so the records carry no navigation properties into the messages.
			using var context = new LogEntities(shouldLazyLoad: false);
			var settings = new SyslogServerSettingsHelper(context);

			bool eventsEnabled = settings.SyslogEventsEnabled;
			bool secEventsEnabled = settings.SyslogSecEventsEnabled;
			bool winEventsEnabled = settings.SyslogWinEventsEnabled;

			if (!eventsEnabled && !secEventsEnabled && !winEventsEnabled)
			{
				return;
			}

			string host = settings.SyslogHost;
			int port = settings.SyslogPort;
			if (string.IsNullOrWhiteSpace(host) || port <= 0 || port > 65535)
			{
				Logger.Warn("Syslog forwarding skipped: invalid collector address '{0}:{1}'", host, port);
				return;
			}

			// The wrapper logs and drops failures itself; records it could not send still count
			// as sent.
			using var syslog = new SyslogClientWrapper(host, port, settings.SyslogProtocol);

			if (eventsEnabled)
			{
				Forward("events", settings.EventLastID,
					last => context.Events.AsNoTracking().Where(e => e.ID > last).OrderBy(e => e.ID).Take(BatchSize).ToList(),
					syslog.SendEvent, e => e.ID, id => settings.EventLastID = id);
			}

			if (secEventsEnabled)
			{
				Forward("security events", settings.SecEventLastID,
					last => context.SecurityEvents.AsNoTracking().Where(e => e.ID > last).OrderBy(e => e.ID).Take(BatchSize).ToList(),
					syslog.SendEvent, e => e.ID, id => settings.SecEventLastID = id);
			}

			if (winEventsEnabled)
			{
				Forward("Windows events", settings.WinEventLastID,
					last => context.EventLogs.AsNoTracking().Where(e => e.ID > last).OrderBy(e => e.ID).Take(BatchSize).ToList(),
					syslog.SendEvent, e => e.ID.Value, id => settings.WinEventLastID = id);
			}
		}

		/// <summary>
		/// Sends the records after <paramref name="lastId"/> and stores the last ID sent; a failure
		/// is logged and the stored ID stays.
		/// </summary>
		private static void Forward<T>(string kind, long lastId, Func<long, List<T>> read, Action<T> send, Func<T, long> id, Action<long> store)
		{
			try
			{
				List<T> items = read(lastId);
				if (items.Count > 0)
				{
					items.ForEach(send);
					long sentId = id(items[items.Count - 1]);
					store(sentId);
					Logger.Debug("Sent {0} {1} to syslog, last ID {2}", items.Count, kind, sentId);
				}
			}
			catch (Exception e)
			{
				Logger.Error(e, "Exception forwarding {0} to syslog", kind);
			}
		}
	}
}
