/*
 * Declares the dispatch-only COM interface for one virtual machine. It has read-only identity and
 * state properties, settable notes, memory and undo action, and child objects for accounting,
 * guest OS, display and devices. Its methods change power state, add or remove devices, and manage
 * event scripts and string-keyed configuration and activation values. Startup, TurnOff, Save,
 * Reset and MergeUndoDisks return a VMTask, while the other power and disk calls return nothing.
 * Each Add method returns an object of the type its matching Remove method takes.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// The interface is IDispatch-only, so calls bind by DispId rather than by member order, which
    /// is why members can appear out of DispId order here. DefaultMember marks Name as the default
    /// member for reflection-based lookup.
    /// </summary>
    [ComImport]
    [GuidAttribute("DFF3A5A1-A687-475F-B040-5C49CFCF4694")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [DefaultMemberAttribute("Name")]
    [TypeLibTypeAttribute(((short)(4176)))]
    public interface IVMVirtualMachine {
        
        /// <summary>
        /// Name, ConfigID and File are read-only and arrive as BSTRs marshaled to managed strings.
        /// </summary>
        [DispIdAttribute(1610743808)]
        string Name {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743808)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispIdAttribute(1610743809)]
        string ConfigID {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743809)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispIdAttribute(1610743810)]
        string File {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743810)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// State has no setter, so here it can only be read. ComAliasName keeps the type library's
        /// alias for the enum.
        /// </summary>
        [ComAliasNameAttribute("Microsoft.VirtualServer.Interop.VMVMState")]
        [DispIdAttribute(1610743811)]
        VMVMState State {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743811)]
            [return: ComAliasNameAttribute("Microsoft.VirtualServer.Interop.VMVMState")]
            get;
        }
        
        /// <summary>
        /// Notes is a BSTR in both directions. In on the setter's parameter marks the value as
        /// passed only into the COM object.
        /// </summary>
        [DispIdAttribute(1610743812)]
        string Notes {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743812)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743812)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Memory is a plain int for both get and set. The managed side checks no unit or range, so
        /// any rejection comes from the COM object as an exception.
        /// </summary>
        [DispIdAttribute(1610743813)]
        int Memory {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743813)]
            get;
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743813)]
            [param: In()]
            set;
        }
        
        /// <summary>
        /// Undoable is read-only, while UndoAction below can be both read and set.
        /// </summary>
        [DispIdAttribute(1610743814)]
        bool Undoable {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743814)]
            get;
        }
        
        /// <summary>
        /// ComAliasName appears on the getter's return and on the setter's parameter so both keep
        /// the type library's enum alias.
        /// </summary>
        [ComAliasNameAttribute("Microsoft.VirtualServer.Interop.VMUndoAction")]
        [DispIdAttribute(1610743815)]
        VMUndoAction UndoAction {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743815)]
            [return: ComAliasNameAttribute("Microsoft.VirtualServer.Interop.VMUndoAction")]
            get;
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743815)]
            [param: In()]
            [param: ComAliasNameAttribute("Microsoft.VirtualServer.Interop.VMUndoAction")]
            set;
        }
        
        /// <summary>
        /// Accountant, GuestOS and Display come back as COM interface pointers in their managed
        /// types. Nothing is cached here, so each read calls into the COM object.
        /// </summary>
        [DispIdAttribute(1610743832)]
        VMAccountant Accountant {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743832)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispIdAttribute(1610743833)]
        VMGuestOS GuestOS {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743833)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispIdAttribute(1610743834)]
        VMDisplay Display {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743834)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// HardDiskConnections, DVDROMDrives and NetworkAdapters each return a collection interface
        /// pointer fetched anew on every read.
        /// </summary>
        [DispIdAttribute(1610743841)]
        IVMHardDiskConnectionCollection HardDiskConnections {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743841)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispIdAttribute(1610743850)]
        IVMDVDDriveCollection DVDROMDrives {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743850)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispIdAttribute(1610743854)]
        IVMNetworkAdapterCollection NetworkAdapters {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743854)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Startup, TurnOff, Save and Reset return a VMTask instead of a status value, so the
        /// outcome is read from that object.
        /// </summary>
        [DispIdAttribute(1610743817)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        VMTask Startup();
        
        [DispIdAttribute(1610743818)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        VMTask TurnOff();
        
        [DispIdAttribute(1610743819)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        VMTask Save();
        
        [DispIdAttribute(1610743820)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        VMTask Reset();
        
        /// <summary>
        /// DiscardSavedState, Pause and Resume return nothing. A failing HRESULT from the COM
        /// object surfaces as an exception.
        /// </summary>
        [DispIdAttribute(1610743821)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void DiscardSavedState();
        
        [DispIdAttribute(1610743822)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Pause();
        
        [DispIdAttribute(1610743823)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Resume();
        
        /// <summary>
        /// AddHardDiskConnection takes a disk path, a bus type, and bus and device numbers. It
        /// returns a VMHardDiskConnection, the type RemoveHardDiskConnection takes.
        /// </summary>
        [DispIdAttribute(1610743842)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        VMHardDiskConnection AddHardDiskConnection([In()] [MarshalAs(UnmanagedType.BStr)] string hardDiskPath, [In()] [ComAliasName("Microsoft.VirtualServer.Interop.VMDriveBusType")] VMDriveBusType busType, [In()] int busNumber, [In()] int deviceNumber);
        
        [DispIdAttribute(1610743843)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void RemoveHardDiskConnection([In()] [MarshalAs(UnmanagedType.Interface)] VMHardDiskConnection hardDiskConnection);
        
        /// <summary>
        /// MergeUndoDisks returns a VMTask, whereas DiscardUndoDisks below returns nothing.
        /// </summary>
        [DispIdAttribute(1610743845)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        VMTask MergeUndoDisks();
        
        [DispIdAttribute(1610743846)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void DiscardUndoDisks();
        
        /// <summary>
        /// AddDVDROMDrive takes a bus type, bus number and device number but no path. It returns a
        /// VMDVDDrive, the type RemoveDVDROMDrive takes.
        /// </summary>
        [DispIdAttribute(1610743851)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        VMDVDDrive AddDVDROMDrive([In()] [ComAliasName("Microsoft.VirtualServer.Interop.VMDriveBusType")] VMDriveBusType busType, [In()] int busNumber, [In()] int deviceNumber);
        
        [DispIdAttribute(1610743852)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void RemoveDVDROMDrive([In()] [MarshalAs(UnmanagedType.Interface)] VMDVDDrive dvdDrive);
        
        /// <summary>
        /// AddNetworkAdapter and AddSCSIController take no arguments. Each returns an object of the
        /// type its matching Remove method takes.
        /// </summary>
        [DispIdAttribute(1610743855)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        VMNetworkAdapter AddNetworkAdapter();
        
        [DispIdAttribute(1610743856)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void RemoveNetworkAdapter([In()] [MarshalAs(UnmanagedType.Interface)] VMNetworkAdapter networkAdapter);
        
        [DispIdAttribute(1610743859)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        VMSCSIController AddSCSIController();
        
        [DispIdAttribute(1610743860)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void RemoveSCSIController([In()] [MarshalAs(UnmanagedType.Interface)] VMSCSIController controller);
        
        /// <summary>
        /// All three script methods take a VMEventType. Only AttachScriptToEvent also takes a
        /// command-line BSTR, and only FetchScriptByEvent returns a string.
        /// </summary>
        [DispIdAttribute(1610743863)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void AttachScriptToEvent([In()] [ComAliasName("Microsoft.VirtualServer.Interop.VMEventType")] VMEventType inEventType, [In()] [MarshalAs(UnmanagedType.BStr)] string inCommandLine);
        
        [DispIdAttribute(1610743864)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void RemoveScriptFromEvent([In()] [ComAliasName("Microsoft.VirtualServer.Interop.VMEventType")] VMEventType inEventType);
        
        [DispIdAttribute(1610743865)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string FetchScriptByEvent([In()] [ComAliasName("Microsoft.VirtualServer.Interop.VMEventType")] VMEventType inEventType);
        
        /// <summary>
        /// Account name and password are sent together in one call, each marshaled as a BSTR.
        /// </summary>
        [DispIdAttribute(1610743879)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetAccountNameAndPassword([In()] [MarshalAs(UnmanagedType.BStr)] string AccountName, [In()] [MarshalAs(UnmanagedType.BStr)] string accountPassword);
        
        /// <summary>
        /// Configuration values are keyed by string and carried as VARIANTs, so
        /// GetConfigurationValue returns object. The caller must check or cast its runtime type.
        /// </summary>
        [DispIdAttribute(1610743881)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetConfigurationValue([In()] [MarshalAs(UnmanagedType.BStr)] string configurationKey);
        
        /// <summary>
        /// SetConfigurationValue passes its object argument as a VARIANT, so it must be a type COM
        /// can carry in one.
        /// </summary>
        [DispIdAttribute(1610743882)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetConfigurationValue([In()] [MarshalAs(UnmanagedType.BStr)] string configurationKey, [In()] [MarshalAs(UnmanagedType.Struct)] object configurationValue);
        
        [DispIdAttribute(1610743883)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void RemoveConfigurationValue([In()] [MarshalAs(UnmanagedType.BStr)] string configurationKey);
        
        /// <summary>
        /// The activation methods follow the same pattern as the configuration ones, with a string
        /// key and a VARIANT value.
        /// </summary>
        [DispIdAttribute(1610743884)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetActivationValue([In()] [MarshalAs(UnmanagedType.BStr)] string activationKey);
        
        [DispIdAttribute(1610743885)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetActivationValue([In()] [MarshalAs(UnmanagedType.BStr)] string activationKey, [In()] [MarshalAs(UnmanagedType.Struct)] object activationValue);
        
        [DispIdAttribute(1610743886)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void RemoveActivationValue([In()] [MarshalAs(UnmanagedType.BStr)] string activationKey);
    }
}
