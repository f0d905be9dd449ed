/*
 * Declares the callback side of the acquisition plugin. IAcquisitionEvents is the outgoing
 * interface whose four methods each take one int argument. IAcquisitionEvents_Event mirrors them
 * as .NET events, with one delegate type per event and the same int signature, so handlers are
 * attached with +=.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Security;

namespace BraroTec.DigitalMicrograph.Plugin {
    [ComEventInterface(typeof(IAcquisitionEvents), typeof(IAcquisitionEvents))]
    public interface IAcquisitionEvents_Event {
        event IAcquisitionEvents_EventShuttingDownEventHandler EventShuttingDown;
        
        event IAcquisitionEvents_EventExposureFinishedEventHandler EventExposureFinished;
        
        event IAcquisitionEvents_EventAcquisitionFinishedEventHandler EventAcquisitionFinished;
        
        event IAcquisitionEvents_EventStorageFinishedEventHandler EventStorageFinished;
    }
    
    /// <summary>
    /// Being IDispatch-only, calls arrive through Invoke matched by DispId, so the DispIds, not
    /// member order, must agree with the sender.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("505C3537-EC07-4346-9C05-C438B8B6C65C")]
    [ComImport()]
    public interface IAcquisitionEvents {
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void EventShuttingDown([In()] int value);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void EventExposureFinished([In()] int value);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void EventAcquisitionFinished([In()] int value);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void EventStorageFinished([In()] int value);
    }
    
    /// <summary>
    /// Each delegate's signature must match the source method of the same name for its handler to
    /// receive that callback.
    /// </summary>
    public delegate void IAcquisitionEvents_EventAcquisitionFinishedEventHandler([In()] int value);
    
    public delegate void IAcquisitionEvents_EventExposureFinishedEventHandler([In()] int value);
    
    public delegate void IAcquisitionEvents_EventShuttingDownEventHandler([In()] int value);
    
    public delegate void IAcquisitionEvents_EventStorageFinishedEventHandler([In()] int value);
}
