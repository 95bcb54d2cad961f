/*
 * Stores values of a fixed set of primitive, string, array and nested-table types under uint keys,
 * and serializes them to a compact binary layout. String keys are turned into uint keys by
 * CryptoTools.SuperFastHash, so only the hashes survive a round trip. Pack(BinaryWriter) writes
 * each entry as its key, one sign byte naming the type, then the payload, and Unpack(BinaryReader)
 * reads the same layout back, recursing into nested tables. The byte[] overloads wrap these two in
 * a MemoryStream, and the keyed overloads add the CLZF2 and CryptoTools steps. VariantValue boxes
 * each value and supplies implicit conversions, so callers can assign and read plain types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Keys are hash values, so two strings with the same hash share one entry. Pack writes entries in
/// the dictionary's enumeration order.
/// </summary>
public class TableBlob : Dictionary<uint, VariantValue> {
	/// <summary>
	/// Each sign byte tags one payload type in the stream. Pack and Unpack must use the same value
	/// for a type, so changing one makes data written earlier unreadable.
	/// </summary>
	private const byte SIGN_NULL		= 192;
	private const byte SIGN_BOOL_TRUE	= 196;
	private const byte SIGN_BOOL_FALSE	= 195;
	private const byte SIGN_INT			= 209;
	private const byte SIGN_UINT		= 208;
	private const byte SIGN_BYTE		= 224;
	private const byte SIGN_SBYTE		= 225;
	private const byte SIGN_SHORT		= 227;
	private const byte SIGN_USHORT		= 226;
	private const byte SIGN_LONG		= 211;
	private const byte SIGN_ULONG		= 210;
	private const byte SIGN_FLOAT		= 240;
	private const byte SIGN_DOUBLE		= 242;
	private const byte SIGN_STRING		= 160;
	private const byte SIGN_TABLEBLOB	= 255;
	private const byte SIGN_BYTE_ARRAY	= 178;
	private const byte SIGN_SBYTE_ARRAY	= 179;
	private const byte SIGN_INT_ARRAY	= 183;
	private const byte SIGN_UINT_ARRAY	= 182;
	private const byte SIGN_SHORT_ARRAY	= 181;
	private const byte SIGN_USHORT_ARRAY= 180;
	private const byte SIGN_LONG_ARRAY	= 185;
	private const byte SIGN_ULONG_ARRAY	= 184;
	private const byte SIGN_FLOAT_ARRAY	= 250;
	private const byte SIGN_DOUBLE_ARRAY= 251;
	private const byte SIGN_TABLEBLOB_SET= 254;

	public TableBlob() : base(){
	}

	/// <summary>
	/// Reads the plain layout produced by RawPack, with no decryption or decompression.
	/// </summary>
	public TableBlob(byte[] rawData): this() {
		Unpack(rawData);
	}
	
	/// <summary>
	/// Reads the form produced by Pack(string). If decryption or decompression yields null, the
	/// table stays empty.
	/// </summary>
	public TableBlob(byte[] packedData, string cryptoKey): this() {
		Unpack(packedData, cryptoKey);
	}
	
	/// <summary>
	/// Reads one table from the reader's current position and leaves the reader just past it, which
	/// is how Unpack(BinaryReader) handles nested tables in one stream.
	/// </summary>
	public TableBlob(BinaryReader reader): this() {
		Unpack(reader);
	}
	
	
	/// <summary>
	/// Serializes, then compresses with CLZF2, then encrypts. Unpack(byte[], string) undoes these
	/// steps in reverse order, so the two must change together.
	/// </summary>
	public byte[] Pack(string cryptoKey) {
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		Pack(writer);
		// Flush runs before ToArray so that every written byte is in the stream.
		writer.Flush();
		byte[] buf = CLZF2.Compress(stream.ToArray());
		byte[] data = CryptoTools.RawEncrypt(buf, cryptoKey);
		writer.Close();
		stream.Close();
		return data;
	}
	
	/// <summary>
	/// Gives the same bytes Pack(string) has before compression and encryption; Unpack(byte[])
	/// reads them back.
	/// </summary>
	public byte[] RawPack() {
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		Pack(writer);
		writer.Flush();
		byte[] data = stream.ToArray();
		writer.Close();
		stream.Close();
		return data;
	}
	
	/// <summary>
	/// When either step yields null, the method returns without raising an error and existing
	/// entries are left as they were.
	/// </summary>
	public void Unpack(byte[] input, string cryptoKey) {
		byte[] buf = CryptoTools.RawDecrypt(input, cryptoKey);
		if (buf == null) return ;
		byte[] data = CLZF2.Decompress(buf);
		if (data == null) return ;
		Unpack(data);
	}
	
	/// <summary>
	/// Reads from the start of data; any bytes after the last entry are ignored.
	/// </summary>
	public void Unpack(byte[] data) {
		MemoryStream stream = new MemoryStream(data);
		BinaryReader reader = new BinaryReader(stream);
		Unpack(reader);
		reader.Close();
		stream.Close();
	}
	
	
	/// <summary>
	/// Layout: a ushort entry count, then for each entry a uint key, a sign byte and the payload,
	/// all little-endian as BinaryWriter writes them. Example: one entry holding int 7 takes 2 + 4
	/// + 1 + 4 = 11 bytes. A bool or null entry has no payload, because its sign byte carries the
	/// value.
	/// </summary>
	public void Pack(BinaryWriter writer) {
		writer.Write((ushort)Count);
		foreach (KeyValuePair<uint, VariantValue> pair in this) {
			writer.Write(pair.Key);
			// A null VariantValue and one wrapping null both pack as SIGN_NULL, and both come back
			// as a null VariantValue under the same key.
			object obj = pair.Value != null ? pair.Value.Gut : null;
			if (obj == null) {
				writer.Write(SIGN_NULL);
			} else if (obj is bool) {
				bool value = (bool)obj;
				writer.Write(value ? SIGN_BOOL_TRUE : SIGN_BOOL_FALSE);
			} else if (obj is int) {
				writer.Write(SIGN_INT);
				writer.Write((int)obj);
			} else if (obj is uint) {
				writer.Write(SIGN_UINT);
				writer.Write((uint)obj);
			} else if (obj is byte) {
				writer.Write(SIGN_BYTE);
				writer.Write((byte)obj);
			} else if (obj is sbyte) {
				writer.Write(SIGN_SBYTE);
				writer.Write((sbyte)obj);
			} else if (obj is short) {
				writer.Write(SIGN_SHORT);
				writer.Write((short)obj);
			} else if (obj is ushort) {
				writer.Write(SIGN_USHORT);
				writer.Write((ushort)obj);
			} else if (obj is long) {
				writer.Write(SIGN_LONG);
				writer.Write((long)obj);
			} else if (obj is ulong) {
				writer.Write(SIGN_ULONG);
				writer.Write((ulong)obj);
			} else if (obj is float) {
				writer.Write(SIGN_FLOAT);
				writer.Write((float)obj);
			} else if (obj is double) {
				writer.Write(SIGN_DOUBLE);
				writer.Write((double)obj);
			} else if (obj is string) {
				writer.Write(SIGN_STRING);
				// BinaryWriter.Write(string) prefixes the UTF-8 bytes with their length, which
				// ReadString uses to find where the string ends.
				writer.Write((string)obj);
			} else if (obj is TableBlob) {
				writer.Write(SIGN_TABLEBLOB);
				TableBlob blob = obj as TableBlob;
				// The nested table writes its own count and entries inline, with no byte length,
				// so a reader must parse it fully to reach the next entry.
				blob.Pack(writer);
			} else if (obj is byte[]) {
				writer.Write(SIGN_BYTE_ARRAY);
				// WriteArray puts a one-byte element count before the elements.
				WriteArray(writer, (byte[])obj, delegate(BinaryWriter w, byte o) { writer.Write(o); });
			} else if (obj is sbyte[]) {
				writer.Write(SIGN_SBYTE_ARRAY);
				WriteArray(writer, (sbyte[])obj, delegate(BinaryWriter w, sbyte o) { writer.Write(o); });
			} else if (obj is ushort[]) {
				writer.Write(SIGN_USHORT_ARRAY);
				WriteArray(writer, (ushort[])obj, delegate(BinaryWriter w, ushort o) { writer.Write(o); });
			} else if (obj is short[]) {
				writer.Write(SIGN_SHORT_ARRAY);
				WriteArray(writer, (short[])obj, delegate(BinaryWriter w, short o) { writer.Write(o); });
			} else if (obj is uint[]) {
				writer.Write(SIGN_UINT_ARRAY);
				WriteArray(writer, (uint[])obj, delegate(BinaryWriter w, uint o) { writer.Write(o); });
			} else if (obj is int[]) {
				writer.Write(SIGN_INT_ARRAY);
				WriteArray(writer, (int[])obj, delegate(BinaryWriter w, int o) { writer.Write(o); });
			} else if (obj is ulong[]) {
				writer.Write(SIGN_ULONG_ARRAY);
				WriteArray(writer, (ulong[])obj, delegate(BinaryWriter w, ulong o) { writer.Write(o); });
			} else if (obj is long[]) {
				writer.Write(SIGN_LONG_ARRAY);
				WriteArray(writer, (long[])obj, delegate(BinaryWriter w, long o) { writer.Write(o); });
			} else if (obj is float[]) {
				writer.Write(SIGN_FLOAT_ARRAY);
				WriteArray(writer, (float[])obj, delegate(BinaryWriter w, float o) { writer.Write(o); });
			} else if (obj is double[]) {
				writer.Write(SIGN_DOUBLE_ARRAY);
				WriteArray(writer, (double[])obj, delegate(BinaryWriter w, double o) { writer.Write(o); });
			}
		}
	}
	
	/// <summary>
	/// The element count takes one byte and the loop writes exactly that count, so the writer and
	/// ReadArray agree on the number of elements. An array of 256 or more elements throws
	/// OverflowException instead of losing its tail.
	/// </summary>
	private static void WriteArray<T>(BinaryWriter writer, T[] arr, Action<BinaryWriter, T> callWrite) {
		int cnt = checked((byte)arr.Length);
		writer.Write((byte)cnt);
		for (int i=0; i<cnt; ++i) {
			callWrite(writer, arr[i]);
		}
	}
	
	/// <summary>
	/// Appends to the existing entries rather than replacing them. Keys go through Dictionary's
	/// uint Add, so a key that repeats in the stream, or is already present, throws
	/// ArgumentException.
	/// </summary>
	public void Unpack(BinaryReader reader) {
		int count = reader.ReadUInt16();
		TableBlob blob = this;
		for (int i=0; i<count; ++i) {
			uint key = reader.ReadUInt32();
			// The sign byte decides how many payload bytes follow. For example, SIGN_DOUBLE reads
			// 8 bytes and SIGN_BOOL_TRUE reads none.
			byte sign = reader.ReadByte();
			switch (sign) {
			case SIGN_NULL: 
				blob.Add(key, (VariantValue)null); 
				break;
			case SIGN_BOOL_FALSE: 
				blob.Add(key, (VariantValue)false); 
				break;
			case SIGN_BOOL_TRUE:  
				blob.Add(key, (VariantValue)true); 
				break;
			case SIGN_INT: 
				blob.Add(key, (VariantValue)reader.ReadInt32()); 
				break;
			case SIGN_UINT:
				blob.Add(key, (VariantValue)reader.ReadUInt32()); 
				break;
			case SIGN_BYTE:
				blob.Add(key, (VariantValue)reader.ReadByte()); 
				break;
			case SIGN_SBYTE:
				blob.Add(key, (VariantValue)reader.ReadSByte()); 
				break;
			case SIGN_SHORT:
				blob.Add(key, (VariantValue)reader.ReadInt16()); 
				break;
			case SIGN_USHORT:
				blob.Add(key, (VariantValue)reader.ReadUInt16()); 
				break;
			case SIGN_LONG:
				blob.Add(key, (VariantValue)reader.ReadInt64()); 
				break;
			case SIGN_ULONG:
				blob.Add(key, (VariantValue)reader.ReadUInt64()); 
				break;
			case SIGN_FLOAT:
				blob.Add(key, (VariantValue)reader.ReadSingle()); 
				break;
			case SIGN_DOUBLE:
				blob.Add(key, (VariantValue)reader.ReadDouble()); 
				break;
			case SIGN_STRING:
				blob.Add(key, (VariantValue)reader.ReadString()); 
				break;
			case SIGN_TABLEBLOB: {
				// Recurses through the constructor, which consumes the nested table from the same
				// reader.
				blob.Add(key, (VariantValue)new TableBlob(reader)); 
				break;
			}
			case SIGN_BYTE_ARRAY: 
				blob.Add(key, (VariantValue)ReadArray(reader, delegate(BinaryReader r) { return reader.ReadByte(); })); 
				break;
			case SIGN_SBYTE_ARRAY: 
				blob.Add(key, (VariantValue)ReadArray(reader, delegate(BinaryReader r) { return reader.ReadSByte(); })); 
				break;
			case SIGN_USHORT_ARRAY: 
				blob.Add(key, (VariantValue)ReadArray(reader, delegate(BinaryReader r) { return reader.ReadUInt16(); })); 
				break;
			case SIGN_SHORT_ARRAY: 
				blob.Add(key, (VariantValue)ReadArray(reader, delegate(BinaryReader r) { return reader.ReadInt16(); })); 
				break;
			case SIGN_UINT_ARRAY: 
				blob.Add(key, (VariantValue)ReadArray(reader, delegate(BinaryReader r) { return reader.ReadUInt32(); })); 
				break;
			case SIGN_INT_ARRAY: 
				blob.Add(key, (VariantValue)ReadArray(reader, delegate(BinaryReader r) { return reader.ReadInt32(); })); 
				break;
			case SIGN_ULONG_ARRAY: 
				blob.Add(key, (VariantValue)ReadArray(reader, delegate(BinaryReader r) { return reader.ReadUInt64(); })); 
				break;
			case SIGN_LONG_ARRAY: 
				blob.Add(key, (VariantValue)ReadArray(reader, delegate(BinaryReader r) { return reader.ReadInt64(); })); 
				break;
			case SIGN_FLOAT_ARRAY: 
				blob.Add(key, (VariantValue)ReadArray(reader, delegate(BinaryReader r) { return reader.ReadSingle(); })); 
				break;
			case SIGN_DOUBLE_ARRAY:
				blob.Add(key, (VariantValue)ReadArray(reader, delegate(BinaryReader r) { return reader.ReadDouble(); })); 
				break;
			}
		}
	}
	
	/// <summary>
	/// The count is a single byte, so at most 255 elements come back; a count of zero yields an
	/// empty array.
	/// </summary>
	private static T[] ReadArray<T>(BinaryReader reader, Func<BinaryReader, T> callRead) {
		int cnt = reader.ReadByte();
		T[] ret = new T[cnt];
		for (int i=0; i<cnt; ++i) {
			ret[i] = callRead(reader);
		}
		return ret;
	}
	
	/// <summary>
	/// Stores element i under the string key i.ToString() and the element count under "Count", all
	/// hashed. Example: three elements give keys "0", "1" and "2" and a Count of 3.
	/// </summary>
	public static TableBlob PackObjectArray<T>(T[] input, Func<T, TableBlob> callPack) {
		TableBlob t = new TableBlob();
		int cnt = input.Length;
		for (int i=0; i<cnt; ++i) {
			t.Add(i.ToString(), callPack(input[i]));
		}
		t.Add("Count", (VariantValue)cnt);
		return t;
	}
	
	public static T[] UnpackObjectArray<T>(TableBlob table, Func<TableBlob, T> callUnpPack) {
		if (table == null) return null;
		
		// A missing Count reads as null, so ?? supplies 0, which goes through the
		// int-to-VariantValue operator, and the result is an empty array.
		int cnt = (int)(table["Count"] ?? 0);
		T[] ret = new T[cnt];
		for (int i=0; i<cnt; ++i) {
			TableBlob t = (TableBlob)table[i.ToString()];
			// A missing or non-table slot leaves default(T) at that index, which keeps positions
			// aligned with the packed array.
			if (t!=null) {
				ret[i] = callUnpPack(t);
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Uses the same layout as PackObjectArray, so either UnpackObjectArray or UnpackObjectList can
	/// read the result.
	/// </summary>
	public static TableBlob PackObjectList<T>(List<T> input, Func<T, TableBlob> callPack) {
		TableBlob t = new TableBlob();
		int cnt = 0;
		foreach (var obj in input) {
			t.Add(cnt.ToString(), callPack(obj));
			cnt++;
		}
		t.Add("Count", (VariantValue)cnt);
		return t;
	}
	
	public static List<T> UnpackObjectList<T>(TableBlob table, Func<TableBlob, T> callUnpPack) {
		if (table == null) return null;
		
		int cnt = (int)(table["Count"] ?? 0);
		List<T> ret = new List<T>();
		for (int i=0; i<cnt; ++i) {
			TableBlob t = (TableBlob)table[i.ToString()];
			// Unlike UnpackObjectArray, missing slots are skipped, so the list can be shorter than
			// Count and later items shift down.
			if (t!=null) {
				ret.Add(callUnpPack(t));
			}
		}
		return ret;
	}

	/// <summary>
	/// Overloads the uint ContainsKey by hashing the string first.
	/// </summary>
	public virtual bool ContainsKey(string key) {
		return base.ContainsKey(CryptoTools.SuperFastHash(key));
	}

	/// <summary>
	/// Keys already present keep their own values and only new keys are copied. The same
	/// VariantValue objects are added, not copies of them.
	/// </summary>
	public void Insert(TableBlob other) {
		foreach (KeyValuePair<uint, VariantValue> pair in other)
			if (!ContainsKey(pair.Key))
				Add(pair.Key, pair.Value);
	}

	/// <summary>
	/// Does nothing when the key is absent.
	/// </summary>
	public virtual void Remove(string key) {
		uint ukey = CryptoTools.SuperFastHash(key);
		if (ContainsKey(ukey)) Remove(ukey);
	}

	/// <summary>
	/// Unlike Dictionary.Add, this replaces an existing value instead of throwing, so it behaves
	/// like the string indexer's setter.
	/// </summary>
	public virtual void Add(string key, VariantValue value) {
		uint ukey = CryptoTools.SuperFastHash(key);
		if (ContainsKey(ukey)) { this[ukey] = value; }
		else Add(ukey, value);
	}

	/// <summary>
	/// The getter returns null both for a missing key and for a stored null; use ContainsKey to
	/// tell the two apart.
	/// </summary>
	public virtual VariantValue this[string key] {
		get { 
			uint ukey = CryptoTools.SuperFastHash(key);
			return ContainsKey(ukey) ? this[ukey] : null; 
		}
		set { 
			uint ukey = CryptoTools.SuperFastHash(key);
			if (ContainsKey(ukey)) this[ukey] = value;
			else Add(ukey, value); 
		} 
	}

	/// <summary>
	/// Walks nested tables: every key but the last selects a child table, and the last key selects
	/// the value. Example: Find("a","b") reads this["a"] as a TableBlob and returns its ["b"]. If a
	/// step is missing or is not a TableBlob, the conversion yields null and the result is null. A
	/// call with no keys also returns null.
	/// </summary>
	public VariantValue Find(params string[] keys) {
		TableBlob sub = null;
		for (int i=0; i<keys.Length; ++i) {
			bool cond = i < keys.Length - 1;
			if (cond) sub = (TableBlob)(sub ?? this)[keys[i]];
			else return (sub ?? this)[keys[i]];
			if (sub == null) break;
		}
		return null;
	}
}

/// <summary>
/// Holds one value as an object. The implicit operators below let callers assign plain values and
/// read them back without casts.
/// </summary>
public class VariantValue {
	private object m_gut;
	
	public VariantValue() { m_gut = null; }
	public VariantValue(object val) { m_gut = val; }
	public object Gut { get { return m_gut; } }
	
	public static implicit operator VariantValue(TableBlob a) { return new VariantValue(a); }
	/// <summary>
	/// Yields null when b is null or wraps something other than a TableBlob.
	/// </summary>
	public static implicit operator TableBlob(VariantValue b) { return b != null ? b.m_gut as TableBlob : null; }
	
	public static implicit operator VariantValue(bool a) { return new VariantValue(a); }
	public static implicit operator VariantValue(int a) { return new VariantValue(a); }
	public static implicit operator VariantValue(uint a) { return new VariantValue(a); }
	public static implicit operator VariantValue(short a) { return new VariantValue(a); }
	public static implicit operator VariantValue(ushort a) { return new VariantValue(a); }
	public static implicit operator VariantValue(sbyte a) { return new VariantValue(a); }
	public static implicit operator VariantValue(byte a) { return new VariantValue(a); }
	public static implicit operator VariantValue(long a) { return new VariantValue(a); }
	public static implicit operator VariantValue(ulong a) { return new VariantValue(a); }
	public static implicit operator VariantValue(float a) { return new VariantValue(a); }
	public static implicit operator VariantValue(double a) { return new VariantValue(a); }
	public static implicit operator VariantValue(string a) { return new VariantValue(a); }
	public static implicit operator VariantValue(short[] a) { return new VariantValue(a); }
	public static implicit operator VariantValue(ushort[] a) { return new VariantValue(a); }
	public static implicit operator VariantValue(byte[] a) { return new VariantValue(a); }
	public static implicit operator VariantValue(sbyte[] a) { return new VariantValue(a); }
	public static implicit operator VariantValue(int[] a) { return new VariantValue(a); }
	public static implicit operator VariantValue(uint[] a) { return new VariantValue(a); }
	public static implicit operator VariantValue(long[] a) { return new VariantValue(a); }
	public static implicit operator VariantValue(ulong[] a) { return new VariantValue(a); }
	public static implicit operator VariantValue(float[] a) { return new VariantValue(a); }
	public static implicit operator VariantValue(double[] a) { return new VariantValue(a); }
	
	/// <summary>
	/// These operators read b.m_gut without checking b, so b must not be null; a wrapped null
	/// converts to 0 or false through Convert. Convert also changes numeric types and parses
	/// strings. For example, a stored long 300 read as byte throws OverflowException, while a
	/// stored int 5 read as double gives 5.0.
	/// </summary>
	public static implicit operator int(VariantValue b) { return Convert.ToInt32(b.m_gut); }
	public static implicit operator uint(VariantValue b) { return Convert.ToUInt32(b.m_gut); }
	public static implicit operator byte(VariantValue b) { return Convert.ToByte(b.m_gut); }
	public static implicit operator sbyte(VariantValue b) { return Convert.ToSByte(b.m_gut); }
	public static implicit operator short(VariantValue b) { return Convert.ToInt16(b.m_gut); }
	public static implicit operator ushort(VariantValue b) { return Convert.ToUInt16(b.m_gut); }
	public static implicit operator long(VariantValue b) { return Convert.ToInt64(b.m_gut); }
	public static implicit operator ulong(VariantValue b) { return Convert.ToUInt64(b.m_gut); }
	public static implicit operator float(VariantValue b) { return Convert.ToSingle(b.m_gut); }
	public static implicit operator double(VariantValue b) { return Convert.ToDouble(b.m_gut); }
	/// <summary>
	/// A null VariantValue, or one holding null, becomes the empty string.
	/// </summary>
	public static implicit operator string(VariantValue b) { return b != null && b.m_gut != null ? b.m_gut.ToString() : string.Empty; }
	public static implicit operator bool(VariantValue b) { return Convert.ToBoolean(b.m_gut); }

	/// <summary>
	/// These use as, so the stored array type must match: an int[] read as long[] gives null rather
	/// than converted elements.
	/// </summary>
	public static implicit operator short[](VariantValue b) { return b != null ? b.m_gut as short[] : null; }
	public static implicit operator ushort[](VariantValue b) { return b != null ? b.m_gut as ushort[] : null; }
	public static implicit operator byte[](VariantValue b) { return b != null ? b.m_gut as byte[] : null; }
	public static implicit operator sbyte[](VariantValue b) { return b != null ? b.m_gut as sbyte[] : null; }
	public static implicit operator int[](VariantValue b) { return b != null ? b.m_gut as int[] : null; }
	public static implicit operator uint[](VariantValue b) { return b != null ? b.m_gut as uint[] : null; }
	public static implicit operator long[](VariantValue b) { return b != null ? b.m_gut as long[] : null; }
	public static implicit operator ulong[](VariantValue b) { return b != null ? b.m_gut as ulong[] : null; }
	public static implicit operator float[](VariantValue b) { return b != null ? b.m_gut as float[] : null; }
	public static implicit operator double[](VariantValue b) { return b != null ? b.m_gut as double[] : null; }
}
