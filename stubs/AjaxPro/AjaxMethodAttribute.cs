// Stand-in for the AjaxPro.2 library (not available from NuGet): the [AjaxMethod] attribute and the session state it asks for.
using System;

namespace AjaxPro
{
	public enum HttpSessionStateRequirement
	{
		None,
		Read,
		ReadWrite
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public sealed class AjaxMethodAttribute : Attribute
	{
		private HttpSessionStateRequirement requireSessionState;

		public AjaxMethodAttribute()
			: this(HttpSessionStateRequirement.None)
		{
		}

		public AjaxMethodAttribute(HttpSessionStateRequirement requireSessionState)
		{
			this.requireSessionState = requireSessionState;
		}

		public HttpSessionStateRequirement RequireSessionState
		{
			get { return requireSessionState; }
		}
	}
}
