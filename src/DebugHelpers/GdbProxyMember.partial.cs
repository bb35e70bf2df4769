namespace NaClVsx.DebugHelpers {
	using System;
	using System.Runtime.InteropServices;

	partial class GdbProxy {
		/// <summary>
		/// Completion of a request that carries only a result code.
		/// </summary>
		internal static unsafe void OnAsyncResult(nacl_debug_conn.DebugHost.DHResult res, void* obj) {
			// The obj pointer is the key that finds the managed callback in ClosureMap.
			AsyncResponse callback = ClosureMap.GetClosure(obj);
			// A missing entry drops the result without a call.
			if (callback != null) {
				callback((ResultCode)res, null, null);
			}
		}

		/// <summary>
		/// Completion of a request that carries a text reply.
		/// </summary>
		internal static unsafe void OnAsyncStringResult(nacl_debug_conn.DebugHost.DHResult res, void* obj, sbyte* str) {
			AsyncResponse callback = ClosureMap.GetClosure(obj);
			// The string constructor reads a null-terminated string in the default code page.
			callback((ResultCode)res, new string(str), null);
		}

		/// <summary>
		/// Completion of a request that carries a block of data.
		/// </summary>
		internal static unsafe void OnAsyncDataResult(nacl_debug_conn.DebugHost.DHResult res, void* obj, void* data, uint len) {
			AsyncResponse callback = ClosureMap.GetClosure(obj);
			// The reply bytes are copied into a managed array before the callback runs.
			byte[] buffer = new byte[(int)len];
			if (len != 0u) {
				Marshal.Copy(new IntPtr(data), buffer, 0, (int)len);
			}
			callback((ResultCode)res, null, buffer);
		}
	}
}
