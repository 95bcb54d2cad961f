using System;
using System.Text;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;
using System.ComponentModel;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using System.Security.Cryptography;
using System.Threading;
using System.Collections;

/// <summary>
/// some Utility for common
/// </summary>
public partial class Utility
{
	/// <summary>
    /// get Play frame of Video
    /// </summary>
    /// <param name="video"></param>
    /// <returns></returns>
    public static uint GetVideoCurrentFrame(CriManaPlayer video)
    {
        // The framerate is divided by 1000 with integer truncation, so 29970 gives 29. Any value
        // under 1000 gives 0, and then the total frame count is returned instead.
        uint fps = video.GetFramerate() / 1000;
        // Example: with fps 29 and a time of 2,000,000, the frame is 2,000,000 × 29 / 1,000,000 =
        // 58.
        if (fps > 0)
            return (uint)((video.GetTime() * fps) / 1000000);
        else
            return video.GetTotalFrames();
    }
    /// <summary>
    /// Generate value from 2 key input, return unique value per both key, may use for lua pair value
    /// </summary>
    /// <param name="key"></param>
    /// <param name="seed"></param>
    /// <returns></returns>
    public static uint MurmurHash3(string key, uint seed)
    {
        // Each char counts as one unit, so length and block count are in characters. A
        // 10-character key gives 2 blocks of four and a tail of 2.
        uint len = (uint)key.Length;
        uint nblocks = len >> 2;

        uint h1 = seed;

        uint c1 = 0xcc9e2d51;
        uint c2 = 0x1b873593;

        int i = 0;

        // body - take 4 bytes at a time
        for (uint lp = 0; lp < nblocks; lp++) {
            // Four consecutive characters are combined into one 32-bit word, with the first one in
            // the lowest position.
            uint k1 = Convert.ToUInt32(key[i]) | Convert.ToUInt32(key[i + 1]) << 8 | Convert.ToUInt32(key[i + 2]) << 16 | Convert.ToUInt32(key[i + 3]) << 24;

            k1 *= c1;
            // Rotate left by 15. The right shift by 17 brings the high bits round to the bottom.
            k1 = (k1 << 15) | (k1 >> (32 - 15));
            k1 *= c2;

            h1 ^= k1;
            h1 = (h1 << 13) | (h1 >> (32 - 13));
            h1 = h1 * 5 + 0xe6546b64;

            i += 4;
        }

        // tail 
        uint k = 0;

        // The tail holds the 0 to 3 characters left after the blocks. Each case falls through to
        // the next, so all of them are mixed in.
        switch (len & 3) {
            case 3:
                k ^= Convert.ToUInt32(key[i + 2]) << 16;
                goto case 2;
            case 2:
                k ^= Convert.ToUInt32(key[i + 1]) << 8;
                goto case 1;
            case 1:
                k ^= Convert.ToUInt32(key[i + 0]);
                k *= c1;
                k = (k << 15) | (k >> (32 - 15));
                k *= c2;
                h1 ^= k;
                break;
        }

        // finalization
        h1 ^= len;

        // Final mix, so that small input changes spread over all 32 bits.
        h1 ^= h1 >> 16;
        h1 *= 0x85ebca6b;
        h1 ^= h1 >> 13;
        h1 *= 0xc2b2ae35;
        h1 ^= h1 >> 16;

        return h1;
    }
    /// <summary>
    /// Generate value from 2 key input, same as MurmurHash3(string, uint) but using Int as source
    /// </summary>
    /// <param name="k1"></param>
    /// <param name="k2"></param>
    /// <param name="seed"></param>
    /// <returns></returns>
    public static uint MurmurHash3(uint k1,uint k2, uint seed)
    {
        // Mixes k1 and then k2 as two blocks, the same way the string version mixes each block.
        // Swapping k1 and k2 generally gives a different value.
        uint h1 = seed;
        uint c1 = 0xcc9e2d51;
        uint c2 = 0x1b873593;
        k1 *= c1;
        k1 = (k1 << 15) | (k1 >> (32 - 15));
        k1 *= c2;

        h1 ^= k1;
        h1 = (h1 << 13) | (h1 >> (32 - 13));
        h1 = h1 * 5 + 0xe6546b64;

        k2 *= c1;
        k2 = (k2 << 15) | (k2 >> (32 - 15));
        k2 *= c2;

        h1 ^= k2;
        h1 = (h1 << 13) | (h1 >> (32 - 13));
        h1 = h1 * 5 + 0xe6546b64;

        // Uses 2 as the length term, counting the two blocks, where the string version uses its
        // character count.
        h1 ^=2;
        h1 ^= h1 >> 16;
        h1 *= 0x85ebca6b;
        h1 ^= h1 >> 13;
        h1 *= 0xc2b2ae35;
        h1 ^= h1 >> 16;

        return h1;
    }

    /// <summary>
    /// The unix epoch.
    /// </summary>
    private static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0);

    /// <summary>
    /// Seconds to add to the device clock to match the server. Stays 0 until SetServerTime
    /// succeeds.
    /// </summary>
    private static double localTimeOffset = 0d;
    // time offset in seconds
    public static double GetLocalTimeOffset()
    {
        return localTimeOffset;
    }

    /// <summary>
    /// Sets the server time.
    /// </summary>
    /// <param name="timeStr">Time string.</param>
    private static DateTimeOffset lastServerTimeOffset;
    public static void SetServerTime(string timeStr)
    {
        if (string.IsNullOrEmpty(timeStr))
        {
            return;
        }

        // Parse throws FormatException on a malformed string, leaving the previous offset in
        // place.
        lastServerTimeOffset = DateTimeOffset.Parse(timeStr);
        // DateTime keeps the wall-clock time as written in the string and drops its offset, so no
        // time-zone conversion happens here.
        DateTime dtLocalTime = lastServerTimeOffset.DateTime;
        // Offset is server time minus device local time, rounded up to whole seconds. Server
        // 10:00:05.2 against device 10:00:00 gives 6, and −5.2 gives −5.
        localTimeOffset = Mathf.Ceil((float)(-DateTime.Now.Subtract(dtLocalTime).TotalSeconds));
    }

    /// <summary>
    /// Gets the current timestamp.
    /// </summary>
    /// <returns>The timestamp.</returns>
    public static double CurrentTimeStamp()
    {
        DateTime dtLocalTime = DateTime.Now.AddSeconds(localTimeOffset);
        // The epoch is subtracted from the shifted local clock, so the result counts seconds of
        // local wall-clock time, fractions included.
        return dtLocalTime.Subtract(unixEpoch).TotalSeconds;
    }

    /// <summary>
    /// Gets the current local time.
    /// </summary>
    /// <returns>The time.</returns>
    public static DateTime CurrentTime()
    {
        return DateTime.Now.AddSeconds(localTimeOffset);
    }

    /// <summary>
    /// Gets the current UTC time.
    /// </summary>
    /// <returns>The UTC time.</returns>
    public static DateTime CurrentUtcTime()
    {
        // The same offset applies to UTC because it is a difference between two clocks.
        return DateTime.UtcNow.AddSeconds(localTimeOffset);
    }

    /// <summary>
    /// Unixes the time to UTC.
    /// </summary>
    /// <returns>The time to UTC.</returns>
    /// <param name="second">Second.</param>
    public static DateTime UnixTimeToUTC(long second)
    {
        // The sync offset is added to the given seconds. UnixTimeToUTCNoOffset gives the raw
        // value.
        return unixEpoch.AddSeconds(second + localTimeOffset);
    }

    /// <summary>
    /// Unixes the time to UTC no offset.
    /// </summary>
    /// <returns>The time to UTC no offset.</returns>
    /// <param name="second">Second.</param>
    public static DateTime UnixTimeToUTCNoOffset(long second)
    {
        return unixEpoch.AddSeconds(second);
    }

    /// <summary>
    /// Converts to GUI position.
    /// </summary>
    /// <returns>The to GUI position.</returns>
    /// <param name="position">Position.</param>
    /// <param name="cam">Camera.</param>
    /// <param name="camGUI">Camera GUI.</param>
    public static Vector3 ConvertToGUIPosition(Vector3 position, Camera cam, Camera camGUI)
    {
        Vector3 pos = cam.WorldToScreenPoint(position);
        // Depth is dropped, so ScreenToWorldPoint maps the point at zero distance from the GUI
        // camera. For an orthographic camera, x and y do not depend on it.
        pos.z = 0;

        return camGUI.ScreenToWorldPoint(pos);
    }

    /// <summary>
    /// Process-wide cache. Once set, the id does not change for the rest of the session.
    /// </summary>
    private static string UUID = null;
    /// <summary>
    /// Gets the UUID.
    /// </summary>
    /// <returns>The UUID.</returns>
    public static string GetUUID()
    {
        if (UUID == null)
        {
            // A stored id wins over the device id, so the value stays fixed across launches even
            // if the device id changes.
            string cachedUUID = PlayerPrefs.GetString("UUID");
            if (!string.IsNullOrEmpty(cachedUUID))
            {
                UUID = cachedUUID;
                return UUID;
            }

            string deviceUUID = SystemInfo.deviceUniqueIdentifier;
            Guid guidTemp;
            // Ids already in GUID form are kept as reported. Anything else is hashed into a GUID,
            // so the stored value always has GUID shape.
            if (TryParseStrToGuid(deviceUUID, out guidTemp))
            {
                UUID = deviceUUID;
            }
            else
            {
                guidTemp = StringToGUID(deviceUUID);
                // "D" format is 32 hex digits in 8-4-4-4-12 groups. Upper-casing gives one
                // spelling for the same hash.
                UUID = guidTemp.ToString("D").ToUpper();
            }

            // Save writes at once, so the id survives a crash before the next automatic save.
            PlayerPrefs.SetString("UUID", UUID);
            PlayerPrefs.Save();
        }

        return UUID;
    }

    /// <summary>
    /// Converts a string to GUID.
    /// </summary>
    /// <returns>The to GUI.</returns>
    /// <param name="value">Value.</param>
    private static Guid StringToGUID(string value)
    {
        // Create a new instance of the MD5CryptoServiceProvider object.
        MD5 md5Hasher = MD5.Create();

        // Convert the input string to a byte array and compute the hash.
        byte[] data = md5Hasher.ComputeHash(Encoding.Default.GetBytes(value));

        // Return a guid
        return new System.Guid(data);
    }

    /// <summary>
    /// Gets the type of the device. 1:iOS 2:Android, others 1
    /// </summary>
    /// <returns>The device type.</returns>
    public static int GetDeviceType()
    {
        // 1:iOS 2:Android, others 1
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            return 1;
        else if (Application.platform == RuntimePlatform.Android)
            return 2;
        else
            return 1;
    }

    /// <summary>
    /// Extracts the zip file.
    /// </summary>
    /// <returns>The zip file.</returns>
    /// <param name="zipArchive">Zip archive.</param>
    /// <param name="outFolder">Out folder.</param>
    /// <param name="bufferSize">Buffer size.</param>
    /// <param name="sleep">Sleep.</param>
    public static void ExtractZipFile(Stream zipArchive, string outFolder, int bufferSize = 4096, int sleep = 0)
    {
        // Declared outside the try so the finally can close it. It stays null if the archive
        // cannot be opened.
        ZipFile zipFile = null;
        try
        {
            zipFile = new ZipFile(zipArchive);

            // Resolved once, with a trailing separator, so the prefix test below compares whole
            // folder names.
            string outFolderFullPath = GetFolderFullPath(outFolder);

            foreach (ZipEntry entry in zipFile)
            {
                // Directory entries are skipped. Folders are created from the file paths instead.
                if (!entry.IsFile)
                    continue;

                string entryFileName = entry.Name;

                string fullZipToPath = Path.Combine(outFolder, entryFileName);
                // Entries whose resolved path lies outside the output folder, for example through
                // "../" in the name, are skipped without error.
                if (!Path.GetFullPath(fullZipToPath).StartsWith(outFolderFullPath, StringComparison.Ordinal))
                    continue;

                string directoryName = Path.GetDirectoryName(fullZipToPath);
                // A bare file name under an empty outFolder yields an empty directory name, so
                // nothing is created.
                if (directoryName.Length > 0)
                    Directory.CreateDirectory(directoryName);

                byte[] buffer = new byte[bufferSize];

                Stream zipStream = zipFile.GetInputStream(entry);

                // Unzip the file in buffered sizes
                using (FileStream streamWriter = File.Open(fullZipToPath, FileMode.Create))
                {
                    while (true)
                    {
                        // Read returns 0 only at the end of the entry, which ends the loop. Create
                        // has already truncated any existing file.
                        int size = zipStream.Read(buffer, 0, bufferSize);
                        if (size > 0)
                        {
                            streamWriter.Write(buffer, 0, size);
                        }
                        else
                        {
                            streamWriter.Flush();
                            break;
                        }
                        // throttling effect
                        if (sleep > 0)
                        {
                            // Sleeps once per chunk. A 40,960-byte entry with a 4096 buffer and
                            // sleep 5 waits about 10 × 5 = 50 ms.
                            Thread.Sleep(sleep);
                        }
                    }
                }
            }
        }
        finally
        {
            if (zipFile != null)
            {
                // The caller's zipArchive stream is closed here as well, on success or failure, so
                // it cannot be reused afterwards.
                zipFile.IsStreamOwner = true; // Makes close also shut the underlying stream
                zipFile.Close(); // Ensure we release resources
            }
        }

    }
    private static string GetFolderFullPath(string folder)
    {
        // An empty or null folder means the current directory.
        string fullPath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
        // Example: "/data/out" and "/data/out/" both become "/data/out/", so "/data/outer/a.txt"
        // fails the prefix test.
        return fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
    }

    /// <summary>
    /// Reads every file entry into memory, keyed by its lower-cased file name without folders. The
    /// caller's stream is closed at the end.
    /// </summary>
    public static void ExtractZipFile(Stream zipArchive, Dictionary<string, byte[]> outDataList, int bufferSize = 4096, int sleep = 0)
    {
        ZipFile zipFile = null;
        try
        {
            zipFile = new ZipFile(zipArchive);

            foreach (ZipEntry entry in zipFile)
            {
                if (!entry.IsFile)
                    continue;

                // Folders are dropped, so "a/x.txt" and "b/x.txt" share the key "x.txt".
                string entryFileName = Path.GetFileName(entry.Name);

                byte[] buffer = new byte[bufferSize];
                
                Stream zipStream = zipFile.GetInputStream(entry);

                // Unzip the file in buffered sizes
                using (MemoryStream streamWriter = new MemoryStream())
                {
                    while (true)
                    {
                        int size = zipStream.Read(buffer, 0, bufferSize);
                        if (size > 0)
                        {
                            streamWriter.Write(buffer, 0, size);
                        }
                        else
                        {
                            streamWriter.Flush();
                            break;
                        }
                        // throttling effect
                        if (sleep > 0)
                        {
                            Thread.Sleep(sleep);
                        }
                    }
                    // Add throws ArgumentException on a key already present. That includes a key
                    // from an earlier call, or two names differing only in case.
                    outDataList.Add(entryFileName.ToLower(),streamWriter.ToArray());
                }
            }
        }
        finally
        {
            if (zipFile != null)
            {
                zipFile.IsStreamOwner = true; // Makes close also shut the underlying stream
                zipFile.Close(); // Ensure we release resources
            }
        }

    }
    /// <summary>
    /// Extracts the single file from zip.
    /// </summary>
    /// <returns>The single zip file.</returns>
    /// <param name="zipArchive">Zip archive.</param>
    /// <param name="path">Path.</param>
    /// <param name="bufferSize">Buffer size.</param>
    /// <param name="sleep">Sleep.</param>
    public static byte[] ExtractSingleZipFile(Stream zipArchive, string path, int bufferSize = 4096, int sleep = 0)
    {
        // Stays null when no file entry matches path.
        byte[] result = null;
        ZipFile zipFile = null;

        try
        {
            zipFile = new ZipFile(zipArchive);

            foreach (ZipEntry entry in zipFile)
            {
                if (!entry.IsFile)
                    continue;

                // Exact, case-sensitive match on the full entry name as stored in the archive,
                // folders included.
                if (entry.Name.Equals(path))
                {
                    byte[] buffer = new byte[bufferSize];

                    Stream zipStream = zipFile.GetInputStream(entry);

                    // Unzip the file in buffered sizes
                    using (MemoryStream streamWriter = new MemoryStream())
                    {
                        while (true)
                        {
                            int size = zipStream.Read(buffer, 0, bufferSize);
                            if (size > 0)
                            {
                                streamWriter.Write(buffer, 0, size);
                            }
                            else
                            {
                                streamWriter.Flush();
                                break;
                            }
                            // throttling effect
                            if (sleep > 0)
                            {
                                Thread.Sleep(sleep);
                            }
                        }
                        result = streamWriter.ToArray();
                    }
                }

                // An empty matching file gives an empty array, not null, so the search still stops
                // at the first match.
                if (result != null)
                    break;
            }
        }
        finally
        {
            if (zipFile != null)
            {
                zipFile.IsStreamOwner = true; // Makes close also shut the underlying stream
                zipFile.Close(); // Ensure we release resources
            }
        }

        return result;
    }
    /// <summary>
    /// Compresses the file.
    /// </summary>
    /// <returns>The file.</returns>
    /// <param name="outPathname">Out pathname.</param>
    /// <param name="filename">Filename.</param>
    public static void CompressFile(string outPathname, string filename)
    {
        // Creates or overwrites the archive file.
        FileStream fileStreamOut = File.Create(outPathname);
        ZipOutputStream zipStream = new ZipOutputStream(fileStreamOut);
        // 0 - store only to 9 - means best compression
        zipStream.SetLevel(0);

        // The archive holds this one file, named without its folders.
        try
        {
            CompressFile(filename, zipStream);
        }
        finally
        {
            zipStream.IsStreamOwner = true; // Makes the Close also Close the underlying stream
            zipStream.Close();
        }
    }
    /// <summary>
    /// Compresses the file.
    /// </summary>
    /// <returns>The file.</returns>
    /// <param name="filename">Filename.</param>
    /// <param name="zipStream">Zip stream.</param>
    public static void CompressFile(string filename, ZipOutputStream zipStream)
    {
        FileInfo fi = new FileInfo(filename);

        // Only the file name is stored, so the entry extracts into the root of the archive.
        string entryName = Path.GetFileName(filename);
        entryName = ZipEntry.CleanName(entryName); // Removes drive from name and fixes slash direction
        ZipEntry newEntry = new ZipEntry(entryName);
        newEntry.DateTime = fi.LastWriteTime; // Note the zip format stores 2 second granularity

        // To permit the zip to be unpacked by built-in extractor in WinXP and Server2003, WinZip 8, Java, and other older code,
        // you need to do one of the following: Specify UseZip64.Off, or set the Size.
        // If the file may be bigger than 4GB, or you do not need WinXP built-in compatibility, you do not need either,
        // but the zip will be in Zip64 format which not all utilities can understand.
        newEntry.Size = fi.Length;

        zipStream.PutNextEntry(newEntry);


        // Zip the file in buffered chunks
        // the "using" will close the stream even if an exception occurs
        byte[] buffer = new byte[4096];
        using (FileStream streamReader = File.OpenRead(filename))
        {
            StreamUtils.Copy(streamReader, zipStream, buffer);
        }
        // Finishes this entry so another can follow on the same stream.
        zipStream.CloseEntry();
    }
	
	/// <summary>
    /// verify MD5 Hash between the two md5, one is generate from the filePath, another one is a provided string. return true if they are the same
    /// </summary>
    /// <returns><c>true</c>, if MD5 hash was verifyed, <c>false</c> otherwise.</returns>
    /// <param name="md5Hash">Md5 hash.</param>
    /// <param name="filePath">File path.</param>
    /// <param name="hash">Hash.</param>
    public static bool VerifyMd5Hash(MD5 md5Hash, string filePath, string hash)
    {
        // Get the hash
        string hashFrmStr = GetMd5Hash(md5Hash, filePath);
        // Create a StringComparer an compare the hashes
        StringComparer comparer = StringComparer.OrdinalIgnoreCase;

        // Case-insensitive, so upper- and lower-case hex both match. A missing file yields an
        // empty string, which fails against any non-empty hash.
        if (0 == comparer.Compare(hashFrmStr, hash))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Gets the MD5 Hash for a given file
    /// </summary>
    /// <returns>The MD5 hash.</returns>
    /// <param name="md5Hash">Md5 hash.</param>
    /// <param name="filePath">File path.</param>
    public static string GetMd5Hash(MD5 md5Hash, string filePath)
    {
      // Returns an empty string rather than throwing when the file is absent.
      if (!File.Exists(filePath))
                return string.Empty;
        // Convert the input string to a byte array and compute the hash.
        FileStream fstreamIn = File.OpenRead(filePath);
        byte[] data = md5Hash.ComputeHash(fstreamIn);
        fstreamIn.Close();
        // Create a new Stringbuilder to collect the bytes and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            // "x2" gives 32 lower-case hex characters.
            sBuilder.Append(data[i].ToString("x2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }

    /// <summary>
    /// Gets the MD5 hash for a given string
    /// </summary>
    /// <returns>The md5 hash.</returns>
    /// <param name="text">Text.</param>
    public static string GetMd5Hash(string text)
    {
        // Create an instance of the MD5 hasher
        MD5 md5Hasher = MD5.Create();

        // Convert the string to an array of ASCII bytes
        var data = ASCIIEncoding.ASCII.GetBytes(text);

        // Compute the hash
        var hashed = md5Hasher.ComputeHash(data);

        // Setup a string builder to collect the result
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < hashed.Length; i++)
        {
            // Characters outside ASCII were turned into '?' before hashing, so such texts can
            // share a hash. Output is upper-case hex, unlike the file overload.
            sBuilder.Append(hashed[i].ToString("X2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }

    public static string GetString(int number)
    {
        // Rounds to a whole number and groups thousands with the current culture's separator.
        // 1234567 gives "1,234,567" in an English culture.
        return number.ToString("#,##0");
    }

    public static string GetString(float number)
    {
        // The fraction is rounded away: 1234.6f gives "1,235".
        return number.ToString("#,##0");
    }

    public static string TruncateLongString(string value, int maxChars)
    {
        // The result can be up to maxChars + 3 characters long because of the " .." suffix.
        return value.Length <= maxChars ? value : value.Substring(0, maxChars) + " ..";
    }


    /// <summary>
    /// Formats the time span.
    /// </summary>
    /// <returns>The time span.</returns>
    /// <param name="time">Time.</param>
    public static string FormatTimeSpan(TimeSpan time)
    {
        // Shows at most the two largest units, and the second only when it is non-zero. 1 day 0
        // hours 30 minutes gives "1" + DAY, because smaller units are dropped, not rounded.
        if (time.Days > 0)
        {
            if (time.Hours > 0)
            {
                return string.Format("{0}{1} {2}{3}", time.Days, Sydaza.Localizer.Instance.Get("DAY"), time.Hours, Sydaza.Localizer.Instance.Get("HOUR"));
            }
            else
            {
                return time.Days + Sydaza.Localizer.Instance.Get("DAY");
            }
        }
        else if (time.Hours > 0)
        {
            if (time.Minutes > 0) {
                return string.Format("{0}{1} {2}{3}", time.Hours, Sydaza.Localizer.Instance.Get("HOUR"), time.Minutes, Sydaza.Localizer.Instance.Get("MINUTE"));
            } else {
                return time.Hours + Sydaza.Localizer.Instance.Get("HOUR");
            }
        }
        else if (time.Minutes > 0)
        {
            if (time.Seconds > 0)
            {
                return string.Format("{0}{1} {2}{3}", time.Minutes, Sydaza.Localizer.Instance.Get("MINUTE"), time.Seconds, Sydaza.Localizer.Instance.Get("SECOND"));
            }
            else
            {
                return time.Minutes + Sydaza.Localizer.Instance.Get("MINUTE");
            }
        }
        else
        {
            // Reached for anything under a minute, and for negative spans. −90 seconds has Minutes
            // −1 and Seconds −30, so it shows "-30" + SECOND.
            return time.Seconds + Sydaza.Localizer.Instance.Get("SECOND");
        }
    }

    /// <summary>
    /// Componentwise multiply 2 vector.
    /// </summary>
    /// <returns>The multiply.</returns>
    /// <param name="v1">V1.</param>
    /// <param name="v2">V2.</param>
    public static Vector3 ComponentMultiply(Vector3 v1, Vector3 v2)
    {
        return new Vector3(v1.x * v2.x, v1.y * v2.y, v1.z * v2.z);
    }

    public static Vector3 Filter(Vector3 defaultVal, Vector3 val, Vector3 filter)
    {
        // Each axis with filter 0 keeps the default; any other filter scales val. Filter (1,0,2)
        // with val (3,4,5) gives (3, default.y, 10).
        Vector3 result = defaultVal;

        result.x = filter.x == 0 ? defaultVal.x : val.x * filter.x;
        result.y = filter.y == 0 ? defaultVal.y : val.y * filter.y;
        result.z = filter.z == 0 ? defaultVal.z : val.z * filter.z;

        return result;
    }

    public static string EscapeURL(string url)
    {
        // Spaces come out as "+". Replacing them gives "%20", which decodes to a space in both
        // path and query.
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    /// <summary>
    /// Checks the first length bytes. A length above buffer.Length throws ArgumentException, and
    /// length 0 returns true.
    /// </summary>
    public static bool IsUtf8(byte[] buffer, int length)
    {
        int position = 0;
        int bytes = 0;

        while (position < length)
        {
            if (!IsValid(buffer, position, length, ref bytes))
            {
                return false;
            }
            // IsValid reports at least one byte whenever it returns true inside the range, so the
            // loop always advances.
            position += bytes;
        }
        return true;
    }
    /// <summary>
    /// Format tools for attributes string of fields such as "Hello {User}, your item is {Item}"
    /// </summary>
    /// <returns>The formatted string</returns>
    /// <param name="localizationText">Localization text which localizer need to replace fields with args's value</param>
    /// <param name="args">Arguments.</param>
    public static string FormatArgs(string localizationText, object args)
    {
        // A placeholder is a name in braces, with optional spaces inside. "{ User }" matches and
        // is replaced as a whole.
        Regex r = new Regex(@"\{\s*([.\-A-Za-z0-9_@]+)\s*\}");
        MatchCollection matches = r.Matches(localizationText);
        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(args);

        foreach (Match match in matches)
        {
            try
            {
                string fieldName=match.Groups[1].Value;
                // Name lookup ignores case, so {user} finds a User property.
                PropertyDescriptor property= properties.Find(fieldName, true);
                // Unknown names and null values leave the placeholder text unchanged.
                if (property != null)
                {
                    object val = property.GetValue(args);
                    if (val != null)
                    {
                        // Replace swaps every copy of this exact placeholder text at once. Later
                        // matches of the same text then find nothing left to replace.
                        localizationText = localizationText.Replace(match.Value, val.ToString());
                    }                    
                }
            }
            catch
            {
                // Any error while reading a property surfaces as FormatException.
                throw new FormatException("The string format is not valid");
            }
        }

        return localizationText;
    }
    public static Vector3 ParseVector3(string str)
    {
        string[] args = str.Split(new char[] { ',' });
        // float.Parse uses the current culture, so the decimal separator must match it. Fewer than
        // three parts throws IndexOutOfRangeException; extra parts are ignored.
        float x = float.Parse(args[0]);
        float y = float.Parse(args[1]);
        float z = float.Parse(args[2]);
        return new Vector3(x, y, z);
    }
    public static Vector2 ParseVector2(string str)
    {
        string[] args = str.Split(new char[] { ',' });
        // Same rules, with two parts.
        float x = float.Parse(args[0]);
        float y = float.Parse(args[1]);
        return new Vector2(x, y);
    }
	
    /// <summary>
    /// Lengths follow the well-formed UTF-8 table. On false, bytes is 0.
    /// </summary>
    static bool IsValid(byte[] buffer, int position, int length, ref int bytes)
    {
        if (length > buffer.Length)
        {
            throw new ArgumentException("Invalid length");
        }

        // A position past the end counts as valid, with no bytes consumed.
        if (position > length - 1)
        {
            bytes = 0;
            return true;
        }

        byte ch = buffer[position];
        if (ch <= 0x7F)
        {
            bytes = 1;
            return true;
        }

        // 0xC0 and 0xC1 are not accepted as lead bytes, since they only start overlong two-byte
        // forms.
        if (ch >= 0xC2 && ch <= 0xDF)
        {
            if (position > length - 2)
            {
                bytes = 0;
                return false;
            }

            if (buffer[position + 1] < 0x80 || buffer[position + 1] > 0xBF)
            {
                bytes = 0;
                return false;
            }
            bytes = 2;
            return true;
        }

        if (ch == 0xE0)
        {
            if (position > length - 3)
            {
                bytes = 0;
                return false;
            }

            // After 0xE0 the second byte must be at least 0xA0, which rejects overlong three-byte
            // forms.
            if (buffer[position + 1] < 0xA0 || buffer[position + 1] > 0xBF
                || buffer[position + 2] < 0x80 || buffer[position + 2] > 0xBF)
            {
                bytes = 0;
                return false;
            }
            bytes = 3;
            return true;
        }

        if (ch >= 0xE1 && ch <= 0xEF)
        {
            if (position > length - 3)
            {
                bytes = 0;
                return false;
            }

            if (buffer[position + 1] < 0x80 || buffer[position + 1] > 0xBF
                || buffer[position + 2] < 0x80 || buffer[position + 2] > 0xBF)
            {
                bytes = 0;
                return false;
            }
            bytes = 3;
            return true;
        }

        if (ch == 0xF0)
        {
            if (position > length - 4)
            {
                bytes = 0;
                return false;
            }

            // After 0xF0 the second byte must be at least 0x90, rejecting overlong four-byte
            // forms.
            if (buffer[position + 1] < 0x90 || buffer[position + 1] > 0xBF
                || buffer[position + 2] < 0x80 || buffer[position + 2] > 0xBF
                || buffer[position + 3] < 0x80 || buffer[position + 3] > 0xBF)
            {
                bytes = 0;
                return false;
            }
            bytes = 4;
            return true;
        }

        if (ch == 0xF4)
        {
            if (position > length - 4)
            {
                bytes = 0;
                return false;
            }

            // After 0xF4 the second byte is capped at 0x8F, so nothing above U+10FFFF passes.
            if (buffer[position + 1] < 0x80 || buffer[position + 1] > 0x8F
                || buffer[position + 2] < 0x80 || buffer[position + 2] > 0xBF
                || buffer[position + 3] < 0x80 || buffer[position + 3] > 0xBF)
            {
                bytes = 0;
                return false;
            }
            bytes = 4;
            return true;
        }
        if (ch >= 0xF1 && ch <= 0xF3)
        {
            if (position > length - 4)
            {
                bytes = 0;
                return false;
            }

            if (buffer[position + 1] < 0x80 || buffer[position + 1] > 0xBF
                || buffer[position + 2] < 0x80 || buffer[position + 2] > 0xBF
                || buffer[position + 3] < 0x80 || buffer[position + 3] > 0xBF)
            {
                bytes = 0;
                return false;
            }
            bytes = 4;
            return true;
        }

        // Continuation bytes 0x80–0xBF used as a lead, and lead bytes 0xC0, 0xC1 and 0xF5 and
        // above, end up here as invalid.
        return false;
    }

    public static void DestroyAllChild(Transform t)
    {
        foreach (Transform child in t)
        {
            // Destroy is deferred to the end of the frame, so the children stay in the hierarchy
            // during iteration and are still counted until then.
            GameObject.Destroy(child.gameObject);
        }
    }

    public static int Compare(float n1, float n2, bool isDesceding)
    {
        // isDesceding negates the result to reverse the order, so Compare(1, 2, true) gives 1.
        int result = n1.CompareTo(n2);
        if (isDesceding)
            result *= -1;
        return result;
    }

    public static int Compare(int n1, int n2, bool isDesceding)
    {
        int result = n1.CompareTo(n2);
        if (isDesceding)
            result *= -1;
        return result;
    }

    public static int GetRotateTowardsSide(float from, float to)
    {
        // Both angles are brought into the range 0 to 2π before comparing.
        while (from < 0 || from > 2 * Mathf.PI)
        {
            if (from < 0)
                from += 2 * Mathf.PI;
            else if (from > 2 * Mathf.PI)
                from -= 2 * Mathf.PI;
        }

        while (to < 0 || to > 2 * Mathf.PI)
        {
            if (to < 0)
                to += 2 * Mathf.PI;
            else if (to > 2 * Mathf.PI)
                to -= 2 * Mathf.PI;
        }

        // Returns 1 or −1 for the shorter way round. From 0.1 to 6.2 the difference is 6.1 > π, so
        // the result is −1; equal angles also give −1.
        if (to - from > 0)
        {
            if (Mathf.Abs(to - from) > Mathf.PI)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }
        else
        {
            if (Mathf.Abs(to - from) > Mathf.PI)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
    }

    public static List<T> SafeCreateList<T>(T[] array)
    {
        // Never returns null. Null and empty arrays both give a new empty list.
        int size = array == null ? 0 : array.Length;
        if (size == 0)
        {
            return new List<T>();
        }

        List<T> list = new List<T>(size);
        for (int i = 0; i < size; i++)
        {
            list.Add(array[i]);
        }

        return list;
    }
    /// <summary>
    /// Natural order for strings: digit runs compare as numbers, so "a2" comes before "a10".
    /// </summary>
    public class NaturalSortString : IComparer<string>
    {
         /// <summary>
         /// Shared between calls, so one instance must not compare on two threads at once. A single
         /// run longer than 256 characters throws IndexOutOfRangeException.
         /// </summary>
         char[] _splitBuffer = new char[256];
        public NaturalSortString()
        {
           
        }

        public int Compare(string x, string y)
        {
             IList<string> xGroups = SplitByNumbers(x);
             IList<string> yGroups = SplitByNumbers(y);
            int xValue;
            int yValue;
            int minLength = xGroups.Count < yGroups.Count ? xGroups.Count : yGroups.Count;
            for (int i = 0; i < minLength; i++)
            {
                if (xGroups[i].Equals(yGroups[i]))
                    continue;

                // Digit runs too long for int fail TryParse and are compared as text.
                bool xIsNumber = int.TryParse(xGroups[i], out xValue);
                bool yIsNumber = int.TryParse(yGroups[i], out yValue);

                bool bxAndByAreNumbers = xIsNumber && yIsNumber;
                bool bothAreString = !xIsNumber && !yIsNumber;

                if (bxAndByAreNumbers)
                {
                    // Different digit text with the same value compares equal, so "a01" and "a1"
                    // return 0.
                    return xValue.CompareTo(yValue);
                } 
                else if (bothAreString)
                {
                    // Culture-sensitive string comparison.
                    return xGroups[i].CompareTo(yGroups[i]);
                }
                else
                {
                    // A number run sorts before a text run at the same position.
                    if (xIsNumber) return -1; // number first then string
                    return 1;
                }
            }

            // When all shared groups match, the string with fewer groups sorts first.
            return xGroups.Count.CompareTo(yGroups.Count);
        }

        /// <summary>
        /// Splits into alternating text and digit runs: "file12b" gives "file", "12", "b".
        /// </summary>
        private IList<string> SplitByNumbers(string val)
        {
            var groups = new List<string>();
            int i = 0,
                j = 0;
            while (i < val.Length)
            {
                while (i < val.Length && !char.IsDigit(val[i])) // String
                    _splitBuffer[j++] = val[i++];
                if (j > 0)
                {
                    groups.Add(new string(_splitBuffer, 0, j));
                    j = 0;
                }
                while (i < val.Length && char.IsDigit(val[i])) // Number
                    _splitBuffer[j++] = val[i++];
                if (j > 0)
                {
                    groups.Add(new string(_splitBuffer, 0, j));
                    j = 0;
                }
            }
            return groups;
        }
    }
}
