namespace NaClVsx.DebugHelpers {
	using System.Collections.Generic;

	/// <summary>
	/// Holds the callback of each pending request under the key that the native side hands back.
	/// </summary>
	internal static unsafe class ClosureMap {
		private static readonly Dictionary<long, GdbProxy.AsyncResponse> closures_ = new();
		private static long lastKey_;

		public static void* AddClosure(GdbProxy.AsyncResponse callback) {
			// Replies come on the connection's thread, hence the lock.
			lock (closures_) {
				// Keys start at 1, so none is null.
				closures_.Add(++lastKey_, callback);
				return (void*)lastKey_;
			}
		}

		public static GdbProxy.AsyncResponse GetClosure(void* key) {
			lock (closures_) {
				// A request completes once, so its callback is forgotten when it is taken.
				closures_.Remove((long)key, out var callback);
				return callback;
			}
		}
	}
}
