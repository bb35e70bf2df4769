// Stand-in for the native DWARF parser's types (C++, not part of this project).
namespace dwarf2reader {
	/// <summary>
	/// The native parser's DIE tag codes.
	/// </summary>
	public enum DwarfTag { }

	/// <summary>
	/// The native parser's attribute name codes.
	/// </summary>
	public enum DwarfAttribute { }

	/// <summary>
	/// The native parser's attribute form codes.
	/// </summary>
	public enum DwarfForm { }
}

namespace dwarf_reader {
	/// <summary>
	/// The native reader interface, here only for its nested rule type.
	/// </summary>
	public interface IDwarfReader {
		/// <summary>
		/// The native CFI rule codes.
		/// </summary>
		enum CFI_RuleType { }
	}
}
