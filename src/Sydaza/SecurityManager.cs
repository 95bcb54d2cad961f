/*
 * Static helpers for symmetric string encryption, hashing and a character shift. The TripleDES key
 * and IV are built lazily from the device's unique identifier on the first encrypt or decrypt
 * call, so decrypting needs the same identifier. EncryptString runs UTF-8 bytes through an
 * encryptor into memory and returns Base64; DecryptString reverses that. The hash helpers return
 * the Base64 digest of a stream, file, Base64 input or UTF-8 text, using an algorithm the caller
 * chooses.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;


namespace Sydaza
{
	public class SecurityManager
	{
		public enum CryptoType
		{
			TripleDES = 1
		}

		private static TripleDES algorithm;
		private static TripleDESCryptoServiceProvider cryptoServiceProvider;
		private static Boolean encryptionInited = false;
		private static readonly int IVLength = 8;
		private static readonly int KeyLength = 24;

		private static void InitEncryption()
		{
			encryptionInited = true;

			String salt = SystemInfo.deviceUniqueIdentifier;

			algorithm = TripleDES.Create();
			// Example: identifier "abc" is padded with '0' to "abc000000000000000000000", giving
			// 24 ASCII bytes for the key; the IV takes its first 8 characters, "abc00000".
			algorithm.Key = SecurityManager.GetASCIIByteArray (salt, KeyLength); 
			algorithm.IV = SecurityManager.GetASCIIByteArray (salt, IVLength); 

			SecurityManager.cryptoServiceProvider = new TripleDESCryptoServiceProvider(); 
		}
			
		public static ICryptoTransform GetEncryptor(CryptoType cryptoType)
		{
			
			if ( ! SecurityManager.encryptionInited)
				SecurityManager.InitEncryption();

			// Only TripleDES is defined; any other value cast to the enum reaches the
			// NotImplementedException.
			if (cryptoType == CryptoType.TripleDES)
				return SecurityManager.cryptoServiceProvider.CreateEncryptor(algorithm.Key, algorithm.IV);

			throw new NotImplementedException("Requested cryto type : " + cryptoType + " not supporter");
		}
			
		public static ICryptoTransform GetDecryptor(CryptoType cryptoType)
		{
			if ( ! SecurityManager.encryptionInited)
				SecurityManager.InitEncryption();

			if (cryptoType == CryptoType.TripleDES)
				return SecurityManager.cryptoServiceProvider.CreateDecryptor(algorithm.Key, algorithm.IV);

			throw new NotImplementedException("Requested cryto type : " + cryptoType + " not supporter");
		}

		public static String EncryptString(String toEncrypt)
		{
			if ( ! SecurityManager.encryptionInited)
				SecurityManager.InitEncryption();

			byte[] bytesOutput;

			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (CryptoStream cryptoStream = new CryptoStream(memoryStream, SecurityManager.GetEncryptor(CryptoType.TripleDES), CryptoStreamMode.Write)) 
				{
					byte[] bytesInput = System.Text.Encoding.UTF8.GetBytes(toEncrypt);
					cryptoStream.Write(bytesInput, 0, bytesInput.Length);

					// FlushFinalBlock writes the padded last block; reading memoryStream before
					// this step would miss the final bytes.
					cryptoStream.FlushFinalBlock ();

					bytesOutput = memoryStream.ToArray ();
					return Convert.ToBase64String(bytesOutput);
				}
			}
		}

		public static String DecryptString(String toDecrypt)
		{
			if ( ! SecurityManager.encryptionInited)
				SecurityManager.InitEncryption();

			byte[] bytesOutput;
			// Throws FormatException if the input is not valid Base64.
			byte[] bytesInput =  Convert.FromBase64String(toDecrypt);

			using (MemoryStream memoryStream = new MemoryStream(bytesInput))
			{
				using (CryptoStream cryptoStream = new CryptoStream(memoryStream, SecurityManager.GetDecryptor(CryptoType.TripleDES), CryptoStreamMode.Read)) 
				{
					// Ciphertext is at least as long as its plaintext, so a buffer of the input's
					// length is large enough.
					bytesOutput = new byte[bytesInput.Length];
					int readBytes = cryptoStream.Read(bytesOutput, 0, bytesOutput.Length);

					return System.Text.Encoding.UTF8.GetString(bytesOutput, 0, readBytes);
				}
			} 
		}
			
		public static string GetHashFromStream(Stream stream, HashAlgorithm algorithm)
		{
			return Convert.ToBase64String(algorithm.ComputeHash(stream)).Replace("-", string.Empty);
		}
			
		public static string GetHashFromBase64String(String usedString, HashAlgorithm algorithm)
		{
			// The input is decoded from Base64 first, so the digest covers the raw bytes rather
			// than the text.
			return Convert.ToBase64String(algorithm.ComputeHash(Convert.FromBase64String(usedString))).Replace("-", string.Empty);
		}
			
		public static string GetHashFromString(String usedString, HashAlgorithm algorithm)
		{
			return Convert.ToBase64String(algorithm.ComputeHash(System.Text.Encoding.UTF8.GetBytes(usedString))).Replace("-", string.Empty);
		}

		public static string GetHashFromFile(string fileName, HashAlgorithm algorithm)
		{
			// Reads go through a 100000-byte buffer, and the using block closes the file after
			// hashing.
			using(var stream = new BufferedStream(File.OpenRead(fileName), 100000))
			{
				return Convert.ToBase64String(algorithm.ComputeHash(stream)).Replace("-", string.Empty);
			}
		}
			
		public static class HashTypes
		{
			/// <summary>
			/// Each field is a single shared instance, reused by every caller that passes it to the
			/// hash helpers.
			/// </summary>
			public static readonly HashAlgorithm MD5 = new MD5CryptoServiceProvider();
			public static readonly HashAlgorithm SHA1 = new SHA1Managed();
			public static readonly HashAlgorithm SHA256 = new SHA256Managed();
			public static readonly HashAlgorithm SHA384 = new SHA384Managed();
			public static readonly HashAlgorithm SHA512 = new SHA512Managed();
			public static readonly HashAlgorithm RIPEMD160 = new RIPEMD160Managed();
		}
			
		private static byte[] GetASCIIByteArray(String input, int length)
		{
			// The input is padded to KeyLength before cutting, so both lengths 8 and 24 fit when
			// the identifier is short; a longer identifier is truncated.
			String stringOutput = input.PadRight(SecurityManager.KeyLength, '0').Substring(0, length);
			return System.Text.Encoding.ASCII.GetBytes(stringOutput);
		}

		/// <summary>
		/// Shifts each UTF-16 code unit by shift. Results above Char.MaxValue have Char.MaxValue
		/// subtracted, and results below zero have it added. Example: 'A' (65) with shift 3 gives
		/// 'D' (68).
		/// </summary>
		public static String Caesar (String source, int shift)
		{
			int shortMaxValue = System.Convert.ToInt32 (Char.MaxValue);
			int shortMinValue = System.Convert.ToInt32 (Char.MinValue);
			char[] buffer = source.ToCharArray();

			for (int i=0; i<buffer.Length; i++) {
				int shifted = System.Convert.ToInt32(buffer[i]) + shift;

				if (shifted > shortMaxValue)
				{
					shifted -= shortMaxValue;
				}
				else if (shifted < shortMinValue)
				{
					shifted += shortMaxValue;
				}
					
				buffer[i] = System.Convert.ToChar(shifted);
			}

			return new string(buffer);
		}
	}
}
