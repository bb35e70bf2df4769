/*
 * Checks that native-style calls into DwarfParserImpl, DwarfVmImpl and GdbProxy reach managed code
 * with managed types. Recorder proxies stand in for the reader and the VM, and each test compares
 * the recorded calls with expected object arrays. GdbProxyTests registers callbacks in the static
 * ClosureMap and checks which replies reach them.
 */
namespace NaClVsx.Tests {
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using NaClVsx.DebugHelpers;
	using Xunit;
	using DHResult = nacl_debug_conn.DebugHost.DHResult;

	/// <summary>
	/// Records each call to a managed reader or VM, and answers from Answers.
	/// </summary>
	public class Recorder : DispatchProxy {
		/// <summary>
		/// Each entry holds the method name followed by the call's arguments.
		/// </summary>
		public readonly List<object[]> Calls = new();
		public readonly Dictionary<string, object> Answers = new();

		/// <summary>
		/// The proxy DispatchProxy returns is itself a Recorder, so the cast through object hands
		/// back both views of one instance.
		/// </summary>
		public static T Create<T>(out Recorder recorder) {
			T proxy = DispatchProxy.Create<T, Recorder>();
			recorder = (Recorder)(object)proxy;
			return proxy;
		}

		protected override object Invoke(MethodInfo method, object[] args) {
			Calls.Add(args.Prepend(method.Name).ToArray());
			// A method whose name has no entry gets null, so tests that need a value set Answers
			// first.
			return Answers.GetValueOrDefault(method.Name);
		}
	}

	/// <summary>
	/// DwarfParserImpl and DwarfVmImpl called as the native side calls them.
	/// Object arrays compare by runtime type as well as value.
	/// </summary>
	public unsafe class DwarfTests {
		private readonly Recorder reader_;
		private readonly DwarfParserImpl parser_;
		/// <summary>
		/// Native strings are null-terminated, and the recorded string is expected to be "a.c"
		/// without the terminator.
		/// </summary>
		private static readonly byte[] name_ = Encoding.ASCII.GetBytes("a.c\0");
		private static readonly byte[] block_ = { 1, 2, 3 };

		public DwarfTests() {
			// xUnit builds a new instance for each test, so each test starts with an empty Calls
			// list.
			parser_ = new DwarfParserImpl(Recorder.Create<IDwarfReader>(out reader_));
		}

		[Fact]
		public void DebugInfoEventsReachReaderWithTypedValues() {
			var attr = (dwarf2reader.DwarfAttribute)3;
			var form = (dwarf2reader.DwarfForm)8;
			fixed (byte* name = name_, block = block_) {
				void* ctx = parser_.StartCompilationUnit(0x10, 8, 4, 0x200, 4);
				parser_.StartDIE(ctx, 0x10, 0x1b, (dwarf2reader.DwarfTag)0x11);
				parser_.ProcessAttributeUnsigned(ctx, 0x1b, 0x10, attr, form, 7);
				parser_.ProcessAttributeSigned(ctx, 0x1b, 0x10, attr, form, -7);
				parser_.ProcessAttributeReference(ctx, 0x1b, 0x10, attr, form, 0x40);
				parser_.ProcessAttributeBuffer(ctx, 0x1b, 0x10, attr, form, (sbyte*)block, 3);
				parser_.ProcessAttributeString(ctx, 0x1b, 0x10, attr, form, (sbyte*)name);
				parser_.EndDIE(ctx, 0x1b);
				parser_.EndCompilationUnit(ctx, 0x10);
			}

			// Calls[4] is the reference attribute, and element 5 is its value. DwarfReference has
			// no value equality, so the expected list below reuses this recorded instance.
			Assert.Equal(0x40UL, Assert.IsType<DwarfReference>(reader_.Calls[4][5]).Offset);
			// The expected types differ: the unsigned value is 7UL and the signed value is -7L,
			// both cast to this project's enums.
			object[] Attribute(object value) => new object[] { "ProcessAttribute", 0x1bUL, 0x10UL, (DwarfAttribute)3, (DwarfForm)8, value };
			Assert.Equal(new[] {
				new object[] { "StartCompilationUnit", 0x10UL, (byte)8, (byte)4, 0x200UL, (byte)4 },
				new object[] { "StartDIE", 0x10UL, 0x1bUL, (DwarfTag)0x11 },
				Attribute(7UL), Attribute(-7L), Attribute(reader_.Calls[4][5]), Attribute(block_), Attribute("a.c"),
				new object[] { "EndDIE", 0x1bUL },
				new object[] { "EndCompilationUnit", 0x10UL },
			}, reader_.Calls);
		}

		[Fact]
		public void LineTableReachesReader() {
			fixed (byte* name = name_) {
				// The line-table calls are made with a null context.
				parser_.DefineDir(null, (sbyte*)name, 1);
				parser_.DefineFile(null, (sbyte*)name, 2, 1, 5, 6);
			}
			parser_.AddLine(null, 0x400, 8, 2, 30, 4);

			Assert.Equal(new[] {
				new object[] { "DefineDir", "a.c", 1u },
				new object[] { "DefineFile", "a.c", 2, 1u, 5UL, 6UL },
				new object[] { "AddLine", 0x400UL, 8UL, 2u, 30u, 4u },
			}, reader_.Calls);
		}

		[Fact]
		public void LocListEntryReachesReaderWithCopiedBytes() {
			fixed (byte* block = block_) {
				parser_.AddLocListEntry(0x30, true, 0x400, 0x410, block, 3);
			}

			// block_ is compared by content with the recorded buffer, and exactly one call is
			// expected.
			Assert.Equal(new object[] { "AddLocListEntry", 0x30UL, true, 0x400UL, 0x410UL, block_ }, Assert.Single(reader_.Calls));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void CfiEntryReachesReaderAndAnswersGoBack(bool answer) {
			// All three CFI calls answer with the same value, so each must pass it back unchanged
			// for both true and false.
			reader_.Answers["BeginCfiEntry"] = reader_.Answers["AddCfiRule"] = reader_.Answers["EndCfiEntry"] = answer;
			fixed (byte* name = name_, block = block_) {
				Assert.Equal(answer, parser_.BeginCfiEntry(0x20, 0x400, 0x10, 1, (sbyte*)name, 16));
				// Native rule code 2 is expected to arrive as CfiRuleType 2.
				Assert.Equal(answer, parser_.AddCfiRule(0x404, 6, (dwarf_reader.IDwarfReader.CFI_RuleType)2, 7, -8, block, 3));
			}
			Assert.Equal(answer, parser_.EndCfiEntry());

			Assert.Equal(new[] {
				new object[] { "BeginCfiEntry", 0x20u, 0x400UL, 0x10UL, (byte)1, "a.c", 16u },
				new object[] { "AddCfiRule", 0x404UL, 6, (IDwarfReader.CfiRuleType)2, 7, -8, block_ },
				new object[] { "EndCfiEntry" },
			}, reader_.Calls);
		}

		[Fact]
		public void CfiRuleWithoutDataGivesNullBuffer() {
			reader_.Answers["AddCfiRule"] = true;
			fixed (byte* block = block_) {
				// Both a zero length with a valid pointer and a null pointer with length 3 are
				// expected to give null data at element 6.
				parser_.AddCfiRule(0x404, 6, 0, 7, 0, block, 0);
			}
			parser_.AddCfiRule(0x404, 6, 0, 7, 0, null, 3);

			Assert.All(reader_.Calls, call => Assert.Null(call[6]));
		}

		[Fact]
		public void VmQueriesAreAnsweredByManagedVm() {
			var vm = new DwarfVmImpl(Recorder.Create<IDwarfVM>(out Recorder managed));
			// Each answer has its query's return type (uint, bool, ulong), so boxed equality
			// holds.
			var answers = new object[] { 32u, true, 1UL, 2UL, 3UL };
			foreach (var (query, answer) in new[] { "BitWidth", "IsLSB", "ReadRegister", "ReadMemory", "ReadFrameBase" }.Zip(answers)) {
				managed.Answers[query] = answer;
			}
			fixed (byte* name = name_) {
				vm.ErrorString((sbyte*)name);
			}

			// ErrorString ran first, which places ReadRegister at index 3 and ReadMemory at index
			// 4.
			Assert.Equal(answers, new object[] { vm.BitWidth(), vm.IsLSB(), vm.ReadRegister(5), vm.ReadMemory(0x400, 4), vm.ReadFrameBase() });
			Assert.Equal(new object[] { "ErrorString", "a.c" }, managed.Calls[0]);
			Assert.Equal(new object[] { "ReadRegister", 5 }, managed.Calls[3]);
			Assert.Equal(new object[] { "ReadMemory", 0x400UL, 4 }, managed.Calls[4]);
		}
	}

	/// <summary>
	/// GdbProxy's replies reaching the callback registered for their request.
	/// </summary>
	public unsafe class GdbProxyTests {
		private readonly List<object[]> replies_ = new();

		private void* Register() {
			// Each call gets a fresh key, because ClosureMap counts keys up from 1.
			return ClosureMap.AddClosure((status, message, data) => replies_.Add(new object[] { status, message, data }));
		}

		[Fact]
		public void EachReplyKindReachesItsCallback() {
			byte[] text = Encoding.ASCII.GetBytes("OK\0");
			GdbProxy.OnAsyncResult((DHResult)1, Register());
			fixed (byte* bytes = text) {
				GdbProxy.OnAsyncStringResult((DHResult)2, Register(), (sbyte*)bytes);
				GdbProxy.OnAsyncDataResult((DHResult)3, Register(), bytes, 2);
			}
			// A null buffer with length 0 is expected to give an empty array, not null. String
			// replies carry null data, and the other replies carry a null message.
			GdbProxy.OnAsyncDataResult((DHResult)4, Register(), null, 0);

			Assert.Equal(new[] {
				new object[] { (GdbProxy.ResultCode)1, null, null },
				new object[] { (GdbProxy.ResultCode)2, "OK", null },
				new object[] { (GdbProxy.ResultCode)3, null, text[..2] },
				new object[] { (GdbProxy.ResultCode)4, null, text[..0] },
			}, replies_);
		}

		[Fact]
		public void ResultForUnknownOrCompletedKeyCallsNothing() {
			void* key = Register();
			GdbProxy.OnAsyncResult(0, key);
			// The first call took the callback out of the map, so the repeat finds nothing, and -1
			// was never issued as a key.
			GdbProxy.OnAsyncResult(0, key);
			GdbProxy.OnAsyncResult(0, (void*)-1);

			Assert.Single(replies_);
		}
	}
}
