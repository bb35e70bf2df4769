namespace NaClVsx {
	/// <summary>
	/// An attribute value that refers to another DIE, kept apart from plain unsigned values.
	/// </summary>
	public class DwarfReference {
		public DwarfReference(ulong offset) {
			Offset = offset;
		}

		/// <summary>
		/// The referred DIE's offset, as StartDIE gives it.
		/// </summary>
		public ulong Offset { get; }
	}
}
