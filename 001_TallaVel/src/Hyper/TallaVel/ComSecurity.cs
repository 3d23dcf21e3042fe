using System;

namespace Hyper.TallaVel
{
	/// <summary class="type">
	/// COM authentication capabilities.
	/// </summary>
	public enum EoAuthnCap
	{
		/// <summary>
		/// Each value is a separate power of two, so capabilities can be OR-ed together;
		/// declaration order is not numeric order.
		/// </summary>
		None = 0,
		MutualAuth = 1,
		StaticCloaking = 32,
		DynamicCloaking = 64,
		AnyAuthority = 128,
		MakeFullSIC = 256,
		Default = 2048,
		SecureRefs = 2,
		AccessControl = 4,
		AppID = 8,
		Dynamic = 16,
		RequireFullSIC = 512,
		AutoImpersonate = 1024,
		NoCustomMarshal = 8192,
		DisableAAA = 4096,
	}

	/// <summary class="type">
	/// RPC authentication levels.
	/// </summary>
	public enum RpcAuthnLevel
	{
		/// <summary>
		/// Numbers follow the standard RPC authentication-level constants, so they must not be
		/// renumbered.
		/// </summary>
		Default = 0,
		None = 1,
		Connect = 2,
		Call = 3,
		Pkt = 4,
		PktIntegrity = 5,
		PktPrivacy = 6,
	}

	/// <summary class="type">
	/// RPC impersonation levels.
	/// </summary>
	public enum RpcImpLevel
	{
		Default = 0,
		Anonymous = 1,
		Identify = 2,
		Impersonate = 3,
		Delegate = 4,
	}
}
