namespace ElvaLor.Enterprise.Server
{
	/// <summary>
	/// A named background worker that repeats on a period that can change while it runs.
	/// </summary>
	internal interface ITimedWorker
	{
		string Name { get; }
		void Run();                                //  start thread
		void Stop();                               //  stop thread after current iteration
		void Reschedule(int newPeriod); //  change worker time period on the run
	}
}
