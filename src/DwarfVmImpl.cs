namespace NaClVsx {
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Answers the queries of the native DWARF expression machine through a
	/// managed <see cref="IDwarfVM"/>.
	/// </summary>
	unsafe class DwarfVmImpl {
		private IDwarfVM reader_;

		public DwarfVmImpl(IDwarfVM reader) {
			reader_ = reader;
		}

		public uint BitWidth() {
			return reader_.BitWidth();
		}

		/// <summary>
		/// Returned as a one-byte bool to match the native side.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsLSB() {
			return reader_.IsLSB();
		}

		public void ErrorString(sbyte* str) {
			// The message arrives as a null-terminated ANSI string.
			reader_.ErrorString(Marshal.PtrToStringAnsi(new IntPtr((void*)str)));
		}

		public ulong ReadRegister(int reg_number) {
			return reader_.ReadRegister(reg_number);
		}

		public ulong ReadMemory(ulong address, int count) {
			return reader_.ReadMemory(address, count);
		}

		public ulong ReadFrameBase() {
			return reader_.ReadFrameBase();
		}
	}
}
