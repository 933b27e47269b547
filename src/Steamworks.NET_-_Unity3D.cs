/*
 * Delegate types for callbacks from the rail library; the voice-capture and warning delegates are
 * marked Cdecl as native function pointers, and two take event IDs.
 */
using System;
using System.Runtime.InteropServices;
using rail;

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void RailCaptureVoiceCallback(EnumRailVoiceCaptureFormat fmt, bool is_last_package, IntPtr encoded_buffer, uint encoded_length);

public delegate void RailEventCallBackFunction(RAILEventID event_id, IntPtr data);

public delegate void RailEventCallBackHandler(RAILEventID event_id, EventBase data);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void RailWarningMessageCallbackFunction(int level, string msg);
