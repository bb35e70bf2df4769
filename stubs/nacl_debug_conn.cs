// Stand-in for the native debug connection's types (C++, not part of this project).
namespace nacl_debug_conn {
	/// <summary>
	/// The native debug connection, here only for its nested result type.
	/// </summary>
	public class DebugHost {
		/// <summary>
		/// The connection's result codes.
		/// </summary>
		public enum DHResult { }
	}
}
