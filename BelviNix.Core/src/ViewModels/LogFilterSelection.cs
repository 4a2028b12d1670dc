/*
 * Holds five independent on/off flags named after log severities, with no logic combining them.
 */
namespace BelviNix.Core.ViewModels
{
	public class LogFilterSelection
	{
		public bool Trace
		{
			get;
			set;
		}


		public bool Debug
		{
			get;
			set;
		}


		public bool Info
		{
			get;
			set;
		}


		public bool Warning
		{
			get;
			set;
		}

		public bool Error
		{
			get;
			set;
		}
	}
}
