namespace ElvaLor.Enterprise.Server
{
	using ElvaLor.Enterprise.Entities;
	using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Microsoft.EntityFrameworkCore;

	using NLog;

	using FW = Framework;
	using ElvaLor.Enterprise.Framework;

	/// <summary>
	/// Handler finds elapsed (expired) sessions and deletes them. 
	/// Session is elapsed when (Now - LastRequestTime >= 2 minutes)
	/// </summary>
	internal class SessionStatusUpdateJob : IJob
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly Sha256Hasher _hasher = new Sha256Hasher();

		/// <summary>
		/// does the job. deletes expired sessions from DB
		/// </summary>
		public void Do()
		{
			// Lazy loading is off, so the account and its organization unit are read only because
			// GetElapsedSessions includes them.
			using var context = new LogEntities(shouldLazyLoad: false);

			// Events and removals are tracked and only written by the single SaveChanges after the
			// loop, so they are stored together or not at all.
			foreach (var session in GetElapsedSessions(context))
			{
				LogEndSessionSecurityEvent(context, session);

				Logger.Info("Session '{0}' for account '{1}' deleted.", session.SessionId, session.SessionAccount.Name);
				context.Sessions.Remove(session);
			}

			context.SaveChanges();
		}

		/// <summary>
		/// Makes query that gets sessions elapsed by activity.
		/// </summary>
		/// <param name="context">Database context</param>
		/// <returns>Session list</returns>
		private static IEnumerable<Session> GetElapsedSessions(LogEntities context)
		{
			// A session last active 120 s or more ago counts as elapsed. One active 119 s ago is
			// kept until a later run.
			var deleteTime = DateTime.Now - TimeSpan.FromMinutes(2);

			// The account and unit are loaded eagerly because LogEndSessionSecurityEvent and the
			// log line read them after the query.
			return context.Sessions.Include(p => p.SessionAccount).ThenInclude(a => a.OrganizationUnit).Where(p => p.LastRequestTime <= deleteTime);
		}

		/// <summary>
		/// Записывает событие в журнал безопасности о том, что сессия пользователя устарела.
		/// </summary>
		/// <param name="context">Контекст, используемый для записи.</param>
		/// <param name="session">Устаревшая сессия.</param>
		private void LogEndSessionSecurityEvent(LogEntities context, Session session)
		{
			int? organizationUnitId;
			// A missing organization unit throws here. The event is then still written, just with
			// no unit.
			try
			{
				organizationUnitId = session.SessionAccount.OrganizationUnit.ID;
			}
			catch (Exception)
			{
				organizationUnitId = null;
			}

			context.SecurityEvents.Add(new SecurityEvent
			{
				OrganizationUnitId = organizationUnitId,
				Action = SecurityEventAction.SessionEnd,
				SessionIDHash = this._hasher.Hash(session.SessionId),
				EventAccountName = session.SessionAccount.Name
			});
		}
	}
}
