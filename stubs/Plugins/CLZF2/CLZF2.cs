// Stand-in for the CLZF2 plug-in: LZF compression in the LibLZF format.
using System;

public class CLZF2 {
	private const int HASH_BITS = 14;
	private const int MAX_LITERAL = 32;
	private const int MAX_OFFSET = 1 << 13;
	private const int MAX_MATCH = 7 + 255 + 2;

	public static byte[] Compress(byte[] inputBytes) {
		if (inputBytes == null) return null;
		int length = inputBytes.Length;
		byte[] output = new byte[Math.Max(64, length + length / MAX_LITERAL + 16)];
		int op = 0;
		// Positions are stored plus one so that 0 means empty.
		int[] table = new int[1 << HASH_BITS];
		int ip = 0;
		int literalStart = 0;
		while (ip + 2 < length) {
			int h = Hash(inputBytes, ip);
			int candidate = table[h] - 1;
			table[h] = ip + 1;
			int offset = ip - candidate - 1;
			if (candidate >= 0 && offset < MAX_OFFSET
				&& inputBytes[candidate] == inputBytes[ip]
				&& inputBytes[candidate + 1] == inputBytes[ip + 1]
				&& inputBytes[candidate + 2] == inputBytes[ip + 2]) {
				op = WriteLiterals(inputBytes, literalStart, ip - literalStart, ref output, op);
				int maxLength = Math.Min(MAX_MATCH, length - ip);
				int matchLength = 3;
				while (matchLength < maxLength && inputBytes[candidate + matchLength] == inputBytes[ip + matchLength])
					matchLength++;
				output = Reserve(output, op, 3);
				int len = matchLength - 2;
				if (len < 7) {
					output[op++] = (byte)((len << 5) | (offset >> 8));
				} else {
					output[op++] = (byte)((7 << 5) | (offset >> 8));
					output[op++] = (byte)(len - 7);
				}
				output[op++] = (byte)(offset & 0xff);
				for (int i = ip + 1; i < ip + matchLength && i + 2 < length; i++)
					table[Hash(inputBytes, i)] = i + 1;
				ip += matchLength;
				literalStart = ip;
			} else {
				ip++;
			}
		}
		op = WriteLiterals(inputBytes, literalStart, length - literalStart, ref output, op);
		byte[] result = new byte[op];
		Buffer.BlockCopy(output, 0, result, 0, op);
		return result;
	}

	/// <summary>
	/// Returns null when the input is not well-formed LZF data.
	/// </summary>
	public static byte[] Decompress(byte[] inputBytes) {
		if (inputBytes == null) return null;
		int length = inputBytes.Length;
		byte[] output = new byte[Math.Max(64, length * 2)];
		int op = 0;
		int ip = 0;
		while (ip < length) {
			int ctrl = inputBytes[ip++];
			if (ctrl < MAX_LITERAL) {
				int count = ctrl + 1;
				if (ip + count > length) return null;
				output = Reserve(output, op, count);
				Buffer.BlockCopy(inputBytes, ip, output, op, count);
				ip += count;
				op += count;
			} else {
				int len = ctrl >> 5;
				if (len == 7) {
					if (ip >= length) return null;
					len += inputBytes[ip++];
				}
				if (ip >= length) return null;
				int reference = op - ((ctrl & 0x1f) << 8) - inputBytes[ip++] - 1;
				if (reference < 0) return null;
				len += 2;
				output = Reserve(output, op, len);
				// Byte by byte, since the source may overlap what is being written.
				for (int i = 0; i < len; i++)
					output[op++] = output[reference++];
			}
		}
		byte[] result = new byte[op];
		Buffer.BlockCopy(output, 0, result, 0, op);
		return result;
	}

	private static int Hash(byte[] data, int pos) {
		uint v = (uint)((data[pos] << 16) | (data[pos + 1] << 8) | data[pos + 2]);
		return (int)((v * 2654435761u) >> (32 - HASH_BITS));
	}

	private static int WriteLiterals(byte[] input, int start, int count, ref byte[] output, int op) {
		while (count > 0) {
			int run = Math.Min(count, MAX_LITERAL);
			output = Reserve(output, op, run + 1);
			output[op++] = (byte)(run - 1);
			Buffer.BlockCopy(input, start, output, op, run);
			op += run;
			start += run;
			count -= run;
		}
		return op;
	}

	private static byte[] Reserve(byte[] buffer, int used, int needed) {
		if (used + needed <= buffer.Length) return buffer;
		byte[] grown = new byte[Math.Max(buffer.Length * 2, used + needed)];
		Buffer.BlockCopy(buffer, 0, grown, 0, used);
		return grown;
	}
}
