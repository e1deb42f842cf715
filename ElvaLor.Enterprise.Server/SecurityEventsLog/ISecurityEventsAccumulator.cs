/*
 * Collects security events with their data and persists them on Store.
 */
using ElvaLor.Enterprise.Entities;

namespace ElvaLor.Enterprise.Server.SecurityEventsLog
{
	public interface ISecurityEventsAccumulator
	{
		void LogEvent(SecurityEvent @event, AccumulatorData data);
		void Store();
	}
}
