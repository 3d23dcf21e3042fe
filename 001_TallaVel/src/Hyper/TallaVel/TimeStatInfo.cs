using System;

namespace Hyper.TallaVel
{
	/// <summary class="type">
	/// Working time statistic information.
	/// </summary>
	public class TimeStatInfo
	{
		public String       Operation;
		public TimeSpan     Duration;
		public Int32        Count;

		/// <summary class="constructor">
		/// Constructor.
		/// </summary>
		/// <param name="Operation">Description of work</param> 
		/// <param name="Duration">The amount of time passed</param> 
		public TimeStatInfo(String Operation, TimeSpan Duration)
		{
			this.Operation = Operation;
			this.Duration = Duration;
			// Count starts at 1 because construction records the first occurrence with its
			// duration.
			this.Count = 1;
		}
	}
}
