namespace NaClVsx.DebugHelpers {
	/// <summary>
	/// Managed side of the native debug connection; its replies arrive through the OnAsync* methods.
	/// </summary>
	partial class GdbProxy {
		/// <summary>
		/// Receives the reply to one asynchronous request.
		/// </summary>
		public delegate void AsyncResponse(ResultCode status, string message, byte[] data);

		/// <summary>
		/// Carries the connection's own result codes, cast from DHResult unchanged.
		/// </summary>
		public enum ResultCode { }
	}
}
