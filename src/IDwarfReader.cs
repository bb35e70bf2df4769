namespace NaClVsx {
	/// <summary>
	/// Managed receiver of the native DWARF parser's events, handed to DwarfParserImpl.
	/// </summary>
	public interface IDwarfReader {
		/// <summary>
		/// Carries the native parser's CFI rule codes unchanged.
		/// </summary>
		enum CfiRuleType { }

		void StartCompilationUnit(ulong offset, byte address_size, byte offset_size, ulong cu_length, byte dwarf_version);
		void EndCompilationUnit(ulong offset);
		void StartDIE(ulong parent, ulong offset, DwarfTag tag);
		void EndDIE(ulong offset);
		void ProcessAttribute(ulong offset, ulong parent, DwarfAttribute attr, DwarfForm form, object data);
		void DefineDir(string name, uint dir_num);
		void DefineFile(string name, int file_num, uint dir_num, ulong mod_time, ulong length);
		void AddLine(ulong address, ulong length, uint file_num, uint line_num, uint column_num);
		void AddLocListEntry(ulong offset, bool is_first_entry, ulong lowPc, ulong highPc, byte[] data);
		bool BeginCfiEntry(uint offset, ulong address, ulong length, byte version, string augmentation, uint return_address);
		bool AddCfiRule(ulong address, int reg, CfiRuleType ruleType, int base_register, int offset, byte[] data);
		bool EndCfiEntry();
	}
}
