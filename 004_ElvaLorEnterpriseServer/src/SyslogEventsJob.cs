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
				try
				{
					long lastId = settings.EventLastID;
					List<Event> items = context.Events.AsNoTracking()
						.Where(e => e.ID > lastId)
						.OrderBy(e => e.ID)
						.Take(BatchSize)
						.ToList();

					if (items.Count > 0)
					{
						items.ForEach(syslog.SendEvent);
						long sentId = items[items.Count - 1].ID;
						settings.EventLastID = sentId;
						Logger.Debug("Sent {0} events to syslog, last ID {1}", items.Count, sentId);
					}
				}
				catch (Exception e)
				{
					Logger.Error(e, "Exception forwarding events to syslog");
				}
			}

			if (secEventsEnabled)
			{
				try
				{
					long lastId = settings.SecEventLastID;
					List<SecurityEvent> items = context.SecurityEvents.AsNoTracking()
						.Where(e => e.ID > lastId)
						.OrderBy(e => e.ID)
						.Take(BatchSize)
						.ToList();

					if (items.Count > 0)
					{
						items.ForEach(syslog.SendEvent);
						long sentId = items[items.Count - 1].ID;
						settings.SecEventLastID = sentId;
						Logger.Debug("Sent {0} security events to syslog, last ID {1}", items.Count, sentId);
					}
				}
				catch (Exception e)
				{
					Logger.Error(e, "Exception forwarding security events to syslog");
				}
			}

			if (winEventsEnabled)
			{
				try
				{
					long lastId = settings.WinEventLastID;
					List<EventLog> items = context.EventLogs.AsNoTracking()
						.Where(e => e.ID > lastId)
						.OrderBy(e => e.ID)
						.Take(BatchSize)
						.ToList();

					if (items.Count > 0)
					{
						items.ForEach(syslog.SendEvent);
						long sentId = items[items.Count - 1].ID.Value;
						settings.WinEventLastID = sentId;
						Logger.Debug("Sent {0} Windows events to syslog, last ID {1}", items.Count, sentId);
					}
				}
				catch (Exception e)
				{
					Logger.Error(e, "Exception forwarding Windows events to syslog");
				}
			}
		}
	}
}
