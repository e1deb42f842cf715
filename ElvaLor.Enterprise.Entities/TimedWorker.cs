/*
 * Records when a worker, keyed by a name of at most 100 characters, last ran.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ElvaLor.Enterprise.Entities
{
    public class TimedWorker
	{
		[Key]
		[MaxLength(100)]
		public string Name { get; set; }

		public DateTime LastRun { get; set; }
    }
}
