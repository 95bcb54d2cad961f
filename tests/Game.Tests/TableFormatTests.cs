/*
 * Tests for TableBlob packing. A sample holds nested tables, int and float arrays, a non-ASCII
 * string, a 64-bit number, a bool and a null. It is packed with a key and read back, and the
 * result is compared against a fresh RawPack. The tests also cover Find path lookups, wrong keys,
 * held null strings and an array too long to pack.
 */
using Xunit;

namespace Game.Tests
{
	public class TableFormatTests
	{
		const string Key = "table-key";

		/// <summary>
		/// Builds a new table on each call, so two calls can be compared byte for byte through
		/// RawPack.
		/// </summary>
		static TableBlob Sample()
		{
			TableBlob inner = new TableBlob();
			inner.Add("Name", (VariantValue)"剣");
			inner.Add("Levels", (VariantValue)new[] { 1, 2, 3 });
			inner.Add("Rates", (VariantValue)new[] { 0.5f, 1.5f });
			TableBlob deeper = new TableBlob();
			deeper.Add("Rate", (VariantValue)2.5);
			inner.Add("Deeper", (VariantValue)deeper);
			TableBlob outer = new TableBlob();
			outer.Add("Gear", (VariantValue)inner);
			outer.Add("Count", (VariantValue)7);
			// 1 << 40 is 1099511627776, which no int or uint can hold, so this checks that wide
			// integers survive.
			outer.Add("Big", (VariantValue)((ulong)1 << 40));
			outer.Add("Flag", (VariantValue)true);
			outer.Add("Nothing", (VariantValue)null);
			return outer;
		}

		[Fact]
		public void PackedTableComesBackWithNestedTablesAndArrays()
		{
			byte[] packed = Sample().Pack(Key);
			TableBlob table = new TableBlob(packed, Key);

			Assert.Equal(7, (int)table["Count"]);
			Assert.Equal((ulong)1 << 40, (ulong)table["Big"]);
			Assert.True((bool)table["Flag"]);
			Assert.Null(table["Nothing"]);
			Assert.Equal("剣", (string)table.Find("Gear", "Name"));
			int[] levels = table.Find("Gear", "Levels");
			Assert.Equal(new[] { 1, 2, 3 }, new[] { levels[0], levels[1], levels[2] });
			Assert.Equal(new[] { 0.5f, 1.5f }, (float[])table.Find("Gear", "Rates"));
			Assert.Equal(2.5, (double)table.Find("Gear", "Deeper", "Rate"));
			// Equal raw bytes from the decoded table and a freshly built one show that unpacking
			// kept everything RawPack writes.
			Assert.Equal(Sample().RawPack(), table.RawPack());
		}

		[Fact]
		public void FindGivesNullForAMissingOrNonTableStep()
		{
			TableBlob table = new TableBlob(Sample().RawPack());
			Assert.Equal(7, (int)table.Find("Count"));
			Assert.Null(table.Find("Missing", "Name"));
			// Count holds an int, not a table, so a further step gives null rather than throwing.
			Assert.Null(table.Find("Count", "Name"));
			Assert.Null(table.Find("Gear", "Deeper", "Missing"));
			// With no steps at all, Find gives null, not the table itself.
			Assert.Null(table.Find());
		}

		[Fact]
		public void WrongKeyLeavesTheTableEmpty()
		{
			byte[] packed = Sample().Pack(Key);
			Assert.Empty(new TableBlob(packed, "another-key"));
			// Packed bytes differ from the raw ones, so the key changes the output.
			Assert.NotEqual(Sample().RawPack(), packed);
		}

		[Fact]
		public void LongArrayRefusesToPackAndHeldNullReadsEmpty()
		{
			TableBlob table = new TableBlob();
			table.Add("Name", (VariantValue)(string)null);
			// A held null string reads back as an empty string, unlike the untyped null under
			// Nothing, which reads back as null.
			Assert.Equal("", (string)table["Name"]);
			table.Add("Ids", (VariantValue)new int[256]);
			// Add accepts the 256-element array, and RawPack is where the OverflowException comes
			// from.
			Assert.Throws<System.OverflowException>(() => table.RawPack());
		}
	}
}
