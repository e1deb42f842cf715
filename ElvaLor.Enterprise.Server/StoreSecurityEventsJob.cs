/*
 * A timer job that asks the shared accumulator to store its security events, and skips each tick
 * while the server configuration is not yet configured.
 */
namespace ElvaLor.Enterprise.Server
{
	using ElvaLor.Enterprise.Server.SecurityEventsLog;

	using FW = ElvaLor.Enterprise.Framework.Server;

	internal class StoreSecurityEventsJob : IJob
	{
		private readonly ISecurityEventsAccumulator _secAccumulator;

		public StoreSecurityEventsJob(ISecurityEventsAccumulator secAccumulator)
		{
			_secAccumulator = secAccumulator;
		}

		public void Do()
		{
			if (FW.Configuration.Current.IsConfigured)
			{
				_secAccumulator.Store();
			}
		}
	}
}
