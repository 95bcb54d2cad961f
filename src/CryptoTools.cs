using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES (Rijndael, CBC, PKCS7) keyed from a string, and Paul Hsieh's SuperFastHash over UTF-8 text.
/// The key is SHA-256 of the UTF-8 key string and the IV the MD5 of it, so the same string always
/// gives the same cipher.
/// </summary>
public static class CryptoTools {
	public static RijndaelManaged GetRijndaelManaged(string key) {
		byte[] keyBytes = Encoding.UTF8.GetBytes(key ?? string.Empty);
		RijndaelManaged rijndael = new RijndaelManaged();
		rijndael.BlockSize = 128;
		rijndael.KeySize = 256;
		rijndael.Mode = CipherMode.CBC;
		rijndael.Padding = PaddingMode.PKCS7;
		using (SHA256 sha = SHA256.Create()) {
			rijndael.Key = sha.ComputeHash(keyBytes);
		}
		using (MD5 md5 = MD5.Create()) {
			rijndael.IV = md5.ComputeHash(keyBytes);
		}
		return rijndael;
	}

	public static byte[] Encrypt(byte[] data, RijndaelManaged rijndael) {
		using (ICryptoTransform encryptor = rijndael.CreateEncryptor()) {
			return encryptor.TransformFinalBlock(data, 0, data.Length);
		}
	}

	public static byte[] RawEncrypt(byte[] data, string key) {
		using (RijndaelManaged rijndael = GetRijndaelManaged(key)) {
			return Encrypt(data, rijndael);
		}
	}

	/// <summary>
	/// Returns null when the input was not encrypted with this key (bad length or padding).
	/// </summary>
	public static byte[] RawDecrypt(byte[] data, string key) {
		if (data == null) return null;
		try {
			using (RijndaelManaged rijndael = GetRijndaelManaged(key))
			using (ICryptoTransform decryptor = rijndael.CreateDecryptor()) {
				return decryptor.TransformFinalBlock(data, 0, data.Length);
			}
		} catch (CryptographicException) {
			return null;
		}
	}

	public static uint SuperFastHash(string key) {
		if (key == null) return 0;
		return SuperFastHash(Encoding.UTF8.GetBytes(key));
	}

	/// <summary>
	/// The high half hashes the UTF-8 bytes, the low half the same bytes in reverse order.
	/// </summary>
	public static ulong SuperFastHash64(string key) {
		if (key == null) return 0;
		byte[] data = Encoding.UTF8.GetBytes(key);
		uint high = SuperFastHash(data);
		Array.Reverse(data);
		return ((ulong)high << 32) | SuperFastHash(data);
	}

	private static uint SuperFastHash(byte[] data) {
		int length = data.Length;
		if (length == 0) return 0;
		uint hash = (uint)length;
		int rem = length & 3;
		int pos = 0;
		for (int blocks = length >> 2; blocks > 0; blocks--) {
			hash += Get16Bits(data, pos);
			uint tmp = (Get16Bits(data, pos + 2) << 11) ^ hash;
			hash = (hash << 16) ^ tmp;
			pos += 4;
			hash += hash >> 11;
		}
		// The tail bytes are read as signed chars, as in the reference code.
		switch (rem) {
		case 3:
			hash += Get16Bits(data, pos);
			hash ^= hash << 16;
			hash ^= (uint)((sbyte)data[pos + 2] << 18);
			hash += hash >> 11;
			break;
		case 2:
			hash += Get16Bits(data, pos);
			hash ^= hash << 11;
			hash += hash >> 17;
			break;
		case 1:
			hash += (uint)(sbyte)data[pos];
			hash ^= hash << 10;
			hash += hash >> 1;
			break;
		}
		hash ^= hash << 3;
		hash += hash >> 5;
		hash ^= hash << 4;
		hash += hash >> 17;
		hash ^= hash << 25;
		hash += hash >> 6;
		return hash;
	}

	private static uint Get16Bits(byte[] data, int pos) {
		return (uint)(data[pos] | (data[pos + 1] << 8));
	}
}
