/*
 * Creates Virtual Server COM objects, either on the local machine or activated on a named remote
 * server.
 */
using System;
using System.Security.Permissions;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace Hyper.TallaVel
{
	public class InitVS
	{
		[DllImport("Ole32.dll", PreserveSig = false)]
		static extern void
		CoInitializeSecurity( IntPtr pVoid,
			int cAuthSvc,
			IntPtr asAuthSvc,
			IntPtr pReserved1,
			uint dwAuthnLevel,
			uint dwImpLevel,
			IntPtr pAuthList,
			uint dwCapabilities,
			IntPtr pReserved3 );

		public static void InitSecurity()
		{
		}

		/// <summary>
		/// Takes the CLSID of the interop class and asks COM for that class on the given server,
		/// throwing if it can't be resolved. It then creates the remote instance and wraps the
		/// untyped COM object as the typed interop class so its members can be called.
		/// </summary>
		public Microsoft.VirtualServer.Interop.VMVirtualServerClass GetVMVirtualServerClass( string server ) /// returns Microsoft.VirtualServer.Interop.VMVirtualServerClass class 
		{
			System.Type vmVirtualServerType = typeof( Microsoft.VirtualServer.Interop.VMVirtualServerClass );
			System.Type vmVirtualServerRemote = System.Type.GetTypeFromCLSID( vmVirtualServerType.GUID, server, true );
			object vmVirtualServerRemoteInstance = Activator.CreateInstance( vmVirtualServerRemote );
			return (Microsoft.VirtualServer.Interop.VMVirtualServerClass)System.Runtime.InteropServices.Marshal.CreateWrapperOfType( vmVirtualServerRemoteInstance, vmVirtualServerType );
		}

		/// <summary>
		/// Local variant: with no server name, the object is created on this machine.
		/// </summary>
		public Microsoft.VirtualServer.Interop.VMVirtualServerClass GetVMVirtualServerClass() /// returns Microsoft.VirtualServer.Interop.VMVirtualServerClass class 
		{
			return new Microsoft.VirtualServer.Interop.VMVirtualServerClass();
		}
	}
}
