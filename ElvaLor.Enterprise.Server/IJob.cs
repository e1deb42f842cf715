namespace ElvaLor.Enterprise.Server
{
	/// <summary>
	/// A unit of work that a background worker runs on its own thread.
	/// </summary>
	internal interface IJob
	{
		/// <summary>
		/// Action to execute in separate thread
		/// </summary>
		void Do();
	}
}
