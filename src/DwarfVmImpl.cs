namespace NaClVsx {
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Answers the queries of the native DWARF expression machine through a
	/// managed <see cref="IDwarfVM"/>.
	/// </summary>
	unsafe class DwarfVmImpl {
		private IDwarfVM vm_;

		public DwarfVmImpl(IDwarfVM vm) {
			vm_ = vm;
		}

		public uint BitWidth() {
			return vm_.BitWidth();
		}

		/// <summary>
		/// Returned as a one-byte bool to match the native side.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsLSB() {
			return vm_.IsLSB();
		}

		public void ErrorString(sbyte* str) {
			// The message arrives as a null-terminated ANSI string.
			vm_.ErrorString(Marshal.PtrToStringAnsi(new IntPtr(str)));
		}

		public ulong ReadRegister(int reg_number) {
			return vm_.ReadRegister(reg_number);
		}

		public ulong ReadMemory(ulong address, int count) {
			return vm_.ReadMemory(address, count);
		}

		public ulong ReadFrameBase() {
			return vm_.ReadFrameBase();
		}
	}
}
