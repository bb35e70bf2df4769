namespace NaClVsx {
	/// <summary>
	/// A DIE's tag, the DWARF code cast unchanged from the native parser's.
	/// </summary>
	public enum DwarfTag { }

	/// <summary>
	/// An attribute's name, likewise.
	/// </summary>
	public enum DwarfAttribute { }

	/// <summary>
	/// An attribute's form, likewise.
	/// </summary>
	public enum DwarfForm { }
}
