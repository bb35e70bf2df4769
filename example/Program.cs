/*
 * Drives DwarfParserImpl and DwarfVmImpl with Printer proxies in place of the managed reader and
 * VM, then sends the three kinds of debug-connection reply through ClosureMap keys, so everything
 * that reaches managed code gets printed. The parser receives one compilation unit with a single
 * DIE, three attributes and a line, followed by one CFI entry. The order matters: the context from
 * StartCompilationUnit is passed to every later unit call.
 */
namespace Example {
	using System;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using NaClVsx;
	using NaClVsx.DebugHelpers;

	/// <summary>
	/// A managed reader or VM that prints each call and answers every query with 1 (or true).
	/// </summary>
	public class Printer : DispatchProxy {
		/// <summary>
		/// Formats one argument, e.g. byte[] {1, 2} as "01-02", a DwarfReference at 0x40 as "ref
		/// 64", and 7UL as "7:UInt64".
		/// </summary>
		public static string Show(object value) {
			return value is byte[] bytes ? BitConverter.ToString(bytes)
				: value is DwarfReference reference ? "ref " + reference.Offset
				: value is null ? "null" : value + ":" + value.GetType().Name;
		}

		protected override object Invoke(MethodInfo method, object[] args) {
			Console.WriteLine(method.Name + "(" + string.Join(", ", args.Select(Show)) + ")");
			// Converting 1 gives 1 for numeric return types and true for bool; void methods get
			// null.
			return method.ReturnType == typeof(void) ? null : Convert.ChangeType(1, method.ReturnType);
		}
	}

	/// <summary>
	/// Plays the native parser, expression machine and debug connection, with native memory.
	/// </summary>
	static unsafe class Program {
		static void Main() {
			var parser = new DwarfParserImpl(DispatchProxy.Create<IDwarfReader, Printer>());
			// The name is null-terminated ANSI text in unmanaged memory, shared by every call
			// below, so it is freed only after the last reply.
			sbyte* name = (sbyte*)Marshal.StringToHGlobalAnsi("hello.c");

			void* ctx = parser.StartCompilationUnit(0, 4, 4, 0x80, 4);
			parser.StartDIE(ctx, 0, 0xb, (dwarf2reader.DwarfTag)0x11);
			parser.ProcessAttributeString(ctx, 0xb, 0, (dwarf2reader.DwarfAttribute)0x03, (dwarf2reader.DwarfForm)0x08, name);
			parser.ProcessAttributeUnsigned(ctx, 0xb, 0, (dwarf2reader.DwarfAttribute)0x11, (dwarf2reader.DwarfForm)0x01, 0x20000);
			parser.ProcessAttributeReference(ctx, 0xb, 0, (dwarf2reader.DwarfAttribute)0x01, (dwarf2reader.DwarfForm)0x13, 0x40);
			parser.EndDIE(ctx, 0xb);
			parser.AddLine(ctx, 0x20000, 4, 1, 3, 1);
			parser.EndCompilationUnit(ctx, 0);
			parser.BeginCfiEntry(0, 0x20000, 0x10, 1, name, 8);
			parser.AddCfiRule(0x20000, 5, 0, 4, 8, name, 2);
			parser.EndCfiEntry();
			Console.WriteLine("VM answered " + new DwarfVmImpl(DispatchProxy.Create<IDwarfVM, Printer>()).ReadRegister(4));

			// The same delegate is registered once per reply, because taking a callback from
			// ClosureMap removes it.
			GdbProxy.AsyncResponse print = (status, message, data) => Console.WriteLine("reply " + status + ": " + Printer.Show(message) + ", " + Printer.Show(data));
			GdbProxy.OnAsyncResult(0, ClosureMap.AddClosure(print));
			GdbProxy.OnAsyncStringResult(0, ClosureMap.AddClosure(print), name);
			// The length limits the data to the first two bytes of the name.
			GdbProxy.OnAsyncDataResult(0, ClosureMap.AddClosure(print), name, 2);
			Marshal.FreeHGlobal((IntPtr)name);
		}
	}
}
