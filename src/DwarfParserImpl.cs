/*
 * Forwards the events of a native DWARF parser to a managed IDwarfReader, converting each argument
 * on the way. Enums are cast by value to their managed counterparts, C strings are read as ANSI
 * text, pointer-and-length blocks are copied into new byte arrays, and reference attributes are
 * wrapped in DwarfReference. The ctx pointers the parser passes back are never read, and the Start
 * methods return null, so any state between events lives only in the reader. The CFI methods hand
 * back the reader's bool as a single byte.
 */
namespace NaClVsx {
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Receives the events of the native DWARF parser and passes them on to a
	/// managed <see cref="IDwarfReader"/>.
	/// </summary>
	unsafe class DwarfParserImpl {
		/// <summary>
		/// Set once by the constructor; every callback goes to this reader.
		/// </summary>
		private IDwarfReader reader_;

		public DwarfParserImpl(IDwarfReader reader) {
			reader_ = reader;
		}

		public void* StartCompilationUnit(ulong offset, byte address_size, byte offset_size, ulong cu_length, byte dwarf_version) {
			reader_.StartCompilationUnit(offset, address_size, offset_size, cu_length, dwarf_version);
			// The null returned here is the ctx that the native side passes to later calls, which
			// ignore it.
			return null;
		}

		public void EndCompilationUnit(void* ctx, ulong offset) {
			reader_.EndCompilationUnit(offset);
		}

		public void* StartDIE(void* ctx, ulong parent, ulong offset, dwarf2reader.DwarfTag tag) {
			reader_.StartDIE(parent, offset, (DwarfTag)tag);
			return null;
		}

		public void EndDIE(void* ctx, ulong offset) {
			reader_.EndDIE(offset);
		}

		public void ProcessAttributeUnsigned(void* ctx, ulong offset, ulong parent, dwarf2reader.DwarfAttribute attr, dwarf2reader.DwarfForm form, ulong data) {
			// The signed, unsigned, reference, buffer and string variants all reach
			// ProcessAttribute and differ only in the type of the value they pass.
			reader_.ProcessAttribute(offset, parent, (DwarfAttribute)attr, (DwarfForm)form, data);
		}

		public void ProcessAttributeSigned(void* ctx, ulong offset, ulong parent, dwarf2reader.DwarfAttribute attr, dwarf2reader.DwarfForm form, long data) {
			reader_.ProcessAttribute(offset, parent, (DwarfAttribute)attr, (DwarfForm)form, data);
		}

		public void ProcessAttributeReference(void* ctx, ulong offset, ulong parent, dwarf2reader.DwarfAttribute attr, dwarf2reader.DwarfForm form, ulong data) {
			reader_.ProcessAttribute(offset, parent, (DwarfAttribute)attr, (DwarfForm)form, new DwarfReference(data));
		}

		public void ProcessAttributeBuffer(void* ctx, ulong offset, ulong parent, dwarf2reader.DwarfAttribute attr, dwarf2reader.DwarfForm form, sbyte* data, ulong len) {
			byte[] buffer = new byte[(int)len];
			// Copies the bytes out of native memory, so the reader gets an array that stays valid
			// after this callback returns.
			Marshal.Copy(new IntPtr(data), buffer, 0, (int)len);
			reader_.ProcessAttribute(offset, parent, (DwarfAttribute)attr, (DwarfForm)form, buffer);
		}

		public void ProcessAttributeString(void* ctx, ulong offset, ulong parent, dwarf2reader.DwarfAttribute attr, dwarf2reader.DwarfForm form, sbyte* data) {
			string value = Marshal.PtrToStringAnsi(new IntPtr(data));
			reader_.ProcessAttribute(offset, parent, (DwarfAttribute)attr, (DwarfForm)form, value);
		}

		public void DefineDir(void* ctx, sbyte* name, uint dir_num) {
			reader_.DefineDir(Marshal.PtrToStringAnsi(new IntPtr(name)), dir_num);
		}

		public void DefineFile(void* ctx, sbyte* name, int file_num, uint dir_num, ulong mod_time, ulong length) {
			reader_.DefineFile(Marshal.PtrToStringAnsi(new IntPtr(name)), file_num, dir_num, mod_time, length);
		}

		public void AddLine(void* ctx, ulong address, ulong length, uint file_num, uint line_num, uint column_num) {
			reader_.AddLine(address, length, file_num, line_num, column_num);
		}

		/// <summary>
		/// is_first_entry is marshalled as one byte, matching a native single-byte bool.
		/// </summary>
		public void AddLocListEntry(ulong offset, [MarshalAs(UnmanagedType.U1)] bool is_first_entry, ulong lowPc, ulong highPc, void* data, uint dataSize) {
			byte[] buffer = new byte[(int)dataSize];
			Marshal.Copy(new IntPtr(data), buffer, 0, (int)dataSize);
			reader_.AddLocListEntry(offset, is_first_entry, lowPc, highPc, buffer);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool BeginCfiEntry(uint offset, ulong address, ulong length, byte version, sbyte* augmentation, uint return_address) {
			return reader_.BeginCfiEntry(offset, address, length, version, Marshal.PtrToStringAnsi(new IntPtr(augmentation)), return_address);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool AddCfiRule(ulong address, int reg, dwarf_reader.IDwarfReader.CFI_RuleType ruleType, int base_register, int offset, void* data, uint len) {
			byte[] buffer = null;
			// With no data pointer or a zero length the reader gets null instead of an empty
			// array; for example, len 0 leaves buffer null.
			if (data != null && len != 0u) {
				buffer = new byte[(int)len];
				Marshal.Copy(new IntPtr(data), buffer, 0, (int)len);
			}
			// The rule type crosses between the two enums by numeric value, so both enums must
			// keep the same numbering.
			return reader_.AddCfiRule(address, reg, (IDwarfReader.CfiRuleType)ruleType, base_register, offset, buffer);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool EndCfiEntry() {
			return reader_.EndCfiEntry();
		}
	}
}
