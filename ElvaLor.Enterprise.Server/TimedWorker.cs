using ElvaLor.Enterprise.Framework;
using System;
using System.Linq;
using System.Threading;

using NLog;

using ElvaLor.Enterprise.Entities;

using FW = ElvaLor.Enterprise.Framework;

namespace ElvaLor.Enterprise.Server
{
	/// <summary>
	/// Job (task), that is calsses by timer
	/// </summary>
	internal class TimedWorker : ITimedWorker
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// work period for job
		/// </summary>
		public enum WorkPeriod
		{
			/// <summary>
			/// Один раз в час
			/// </summary>
			OnceAtHour = 60 * 60,

			/// <summary>
			/// Один раз в сутки
			/// </summary>
			OnceAtDay = 60 * 60 * 24,

			/// <summary>
			/// Один раз в неделю
			/// </summary>
			OnceAtWeek = 60 * 60 * 24 * 7,

			/// <summary>
			/// Один раз в месяц (30 суток)
			/// </summary>
			OnceAtMonth = 60 * 60 * 24 * 30, 
		}

		/// <summary>
		/// Takes job, that will be executed
		/// </summary>
		/// <param name="job">Task</param>
		/// <param name="workPeriod">Period of task</param>
		/// <param name="dbSync">Need save last run token into database. When server start, TimedWorker try get token from database and detect first run time</param>
		public TimedWorker(IJob job, string name, int workPeriod = 60, bool dbSync = false)
		{
			Name = name;
			this.job = job;
			this.workPeriod = workPeriod;
			this.dbSync = dbSync;
		}

		public void Run()
		{
			try
			{
				// The timer is created unstarted. Change below starts it once the first delay is
				// known.
				timer = new Timer(OnTimeElapsed);

				int firstInterval = FirstStartInterval();

				if (timer != null)
				{
					// Both values are seconds and Timer wants milliseconds, e.g. OnceAtDay 86400 s
					// becomes 86,400,000 ms.
					timer.Change(firstInterval * 1000L, workPeriod * 1000L);
				}
				else
				{
					logger.Error("Failed to start timed job: timer is null");
				}
			}
			catch (Exception e)
			{
				logger.Error(e, "Error in timer worker");
			}
		}

		public void Stop()
		{
			if (timer != null)
			{
				// The timer is disarmed before Dispose so no further callback is queued.
				timer.Change(Timeout.Infinite, Timeout.Infinite);
				timer.Dispose();
			}
			else
			{
				logger.Debug("(timer == null) = {0}", timer == null);
			}
		}

		/// <summary>
		/// newPeriod is in seconds. Run recomputes the first delay, so with dbSync the stored last
		/// run still counts.
		/// </summary>
		public void Reschedule(int newPeriod)
		{
			logger.Info("Reschedule timed worker {0}: new period {1}", Name, newPeriod);

			workPeriod = newPeriod;
			Stop();
			Run();
		}

		/// <summary>
		/// Name is also the key of this worker's database row, so it must be unique among dbSync
		/// workers.
		/// </summary>
		[System.ComponentModel.DataAnnotations.MaxLength(100)]
		public string Name { get; private set; }


		private readonly IJob job;
		
		private int workPeriod;
		
		private Timer timer = null;
		
		private readonly bool dbSync;
		
		private readonly object lockObj = new object();

		public void OnTimeElapsed(object state)
		{
			// TryEnter does not wait. A tick that arrives while the job still runs is dropped, not
			// queued.
			if (Monitor.TryEnter(lockObj))
			{
				try
				{
					// The last run is stored before the job, so a failing job still counts as run.
					// If storing throws, the job is skipped for this tick.
					PutLastRun(DateTime.Now);
					job.Do();
				}
				catch (Exception e)
				{
					logger.Error(e, "Error in timed worker");
				}
				finally
				{
					Monitor.Exit(lockObj);
				}
			}
			else
			{
				logger.Warn("Failed to start do the job because previous job not finished");
			}
		}

		/// <summary>
		/// Store last run token into database
		/// </summary>
		/// <param name="date"></param>
		private void PutLastRun(DateTime date)
		{
			if (dbSync)
			{
				using (var context = new LogEntities(shouldLazyLoad: false))
				{
					var worker = context.TimedWorkers.Where(tw => tw.Name == this.Name).SingleOrDefault();

					// When no row exists nothing is updated. The row is created by
					// FirstStartInterval at start.
					if (worker != null)
					{
						worker.LastRun = date;
					}

					context.SaveChanges();
				}
			}
		}

		/// <summary>
		/// Start interval is time, that should be elapsed, before first job execution
		/// By default first interval is equal PeriodInterval
		/// If task opened dbSync, it will find last time of start from database
		/// if last time describes time elapse, gretater than workPeriod, then, task starts immediately 
		/// if elapsed time not greater then workPeriod, then remaining time should be pass to _firstInterval
		/// </summary>
		private int FirstStartInterval()
		{
			// Without dbSync, or for a new row, the first run is one full period after start.
			int firstInterval = workPeriod;

			if (dbSync)
			{
				using (var context = new LogEntities(shouldLazyLoad: false))
				{
					// look for last run date of job
					var worker = context.TimedWorkers.Where(tw => tw.Name == Name).SingleOrDefault();

					if (worker == null)
					{
						// if token not found, this job execute first time
						context.TimedWorkers.Add(new ElvaLor.Enterprise.Entities.TimedWorker { Name = Name, LastRun = DateTime.Now });

						// for new job start interval is equal work period
						firstInterval = workPeriod;
					}
					else
					{
						// if token found, detect first start interval 
						double secondsSinceLastRun = ((DateTime.Now) - worker.LastRun).TotalSeconds;

						// Example with workPeriod 86400: last run 3600 s ago gives a first delay
						// of 82800, and 90000 s ago gives 0.
						if (secondsSinceLastRun >= workPeriod)
						{
							// if last run found elapsed more then worker period, start now (0)
							firstInterval = 0;
						}
						else
						{
							// if last run found and elapsed less, then worker period - start with remaining time (worker period - elapsed)
							firstInterval = workPeriod - (int)(DateTime.Now - worker.LastRun).TotalSeconds;
						}
					}

					context.SaveChanges();
				}
			}

			return firstInterval;
		}
	}
}
