namespace NaClVsx {
	/// <summary>
	/// Managed answers to the native DWARF expression machine's queries, handed to DwarfVmImpl.
	/// </summary>
	public interface IDwarfVM {
		uint BitWidth();
		bool IsLSB();
		void ErrorString(string str);
		ulong ReadRegister(int reg_number);
		ulong ReadMemory(ulong address, int count);
		ulong ReadFrameBase();
	}
}
