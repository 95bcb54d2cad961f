/*
 * Checks file packaging, the save queue, encryption and hashing, saving models through
 * PlayerPrefs, and the Utility and ValidateUtil helpers. All files are written under the temporary
 * cache path. The save test relies on GameManagers existing, because queued saves finish only as
 * frames run and their callbacks come back on the main thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Sydaza;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class FileAndSaveTests : PlayerLoop
	{
		static byte[] Bytes(string text) { return Encoding.UTF8.GetBytes(text); }

		[Fact]
		public void PackagedFilesUnpackIntoTheirFolders()
		{
			string root = Path.Combine(Application.temporaryCachePath, "pack") + "/";
			Directory.CreateDirectory(root + "maps");
			File.WriteAllText(root + "maps/a.bin", "alpha");
			File.WriteAllText(root + "b.txt", "beta");
			string package = Path.Combine(Application.temporaryCachePath, "files.pack");
			FileManager.GeneratePackagedFileContent(package, root, new[] { "maps/a.bin", "b.txt" });

			string output = Path.Combine(Application.temporaryCachePath, "out") + "/";
			Dictionary<string, byte[]> unpacked = FileManager.UnPackageFiles(package, output);
			// Unpacking returns the entries in the order they were packed, keyed by their relative
			// paths.
			Assert.Equal(new[] { "maps/a.bin", "b.txt" }, unpacked.Keys.ToArray());
			Assert.Equal("alpha", File.ReadAllText(output + "maps/a.bin"));

			FileManager.GeneratePackagedFileContent(package, new Dictionary<string, byte[]> { { "ok.txt", Bytes("fine") }, { "../evil.txt", Bytes("bad") } });
			// A packed name containing "../" makes the unpack throw. The entry before it has
			// already been written, and no file escapes the output folder.
			Assert.Throws<IOException>(() => FileManager.UnPackageFiles(package, output));
			Assert.Equal("fine", File.ReadAllText(output + "ok.txt"));
			Assert.False(File.Exists(Path.Combine(Application.temporaryCachePath, "evil.txt")));

			// A trailing separator gives an empty last part: "aXXbXX" split on "XX" is "a", "b"
			// and "".
			Assert.Equal(new[] { "a", "b", "" }, FileManager.Separate(Bytes("aXXbXX"), Bytes("XX")).Select(p => Encoding.UTF8.GetString(p)).ToArray());
		}

		[Fact]
		public void SavesRunFiveAtOnceAndTheRestWaitTheirTurn()
		{
			Assert.NotNull(GameManagers.Instance);
			int mainThread = Thread.CurrentThread.ManagedThreadId;
			var done = new List<string>();
			var threads = new HashSet<int>();
			string folder = Application.temporaryCachePath;
			for (int i = 0; i < 8; i++)
				FileManager.SaveToFile(Path.Combine(folder, "save" + i), Bytes("data " + i), (path, ok) => {
					Assert.True(ok);
					done.Add(Path.GetFileName(path));
					threads.Add(Thread.CurrentThread.ManagedThreadId);
				});
			// At most five writes are in flight; the others wait in the queue, one start a frame.
			Assert.InRange(Directory.GetFiles(folder, "save*").Length, 5, 6);
			Assert.True(RunUntil(() => done.Count == 8));
			// Every callback ran on the test's own thread.
			Assert.Equal(new[] { mainThread }, threads.ToArray());
			Assert.Equal("data 7", File.ReadAllText(Path.Combine(folder, "save7")));

			// Saves into a missing folder call back false and give their slots back; an empty one is written.
			var failed = new List<string>();
			for (int i = 0; i < 5; i++)
				FileManager.SaveToFile(Path.Combine(folder, "missing/lost" + i), Bytes("x"), (path, ok) => { if (!ok) failed.Add(path); });
			bool empty = false;
			// A zero-length write still succeeds.
			FileManager.SaveToFile(Path.Combine(folder, "empty"), new byte[0], (path, ok) => empty = ok);
			Assert.True(RunUntil(() => empty && failed.Count == 5));
		}

		[Fact]
		public void EncryptedTextComesBackAndHashesAreComputed()
		{
			// Repeats mixed-script text forty times so the round trip covers a long input.
			string text = string.Concat(Enumerable.Repeat("秘密のデータ 0123456789 ", 40));
			string secret = SecurityManager.EncryptString(text);
			Assert.NotEqual(text, secret);
			Assert.Equal(text, SecurityManager.DecryptString(secret));

			Assert.Equal("XUFAKrxLKna5cZ2REBfFkg==", SecurityManager.GetHashFromString("hello", SecurityManager.HashTypes.MD5));
			// Each letter shifts by 3: H to K, e to h, l to o and o to r.
			Assert.Equal("Khoor", SecurityManager.Caesar("Hello", 3));
		}

		class Progress : PersistantModel
		{
			public int Stage;
			public List<string> Clears = new List<string>();
			/// <summary>
			/// JsonIgnore keeps this field out of the save, so it comes back null.
			/// </summary>
			[JsonFx.Json.JsonIgnore] public string Scratch;
		}

		[Fact]
		public void ModelsSaveAndRestoreThroughPlayerPrefs()
		{
			var progress = new Progress { Stage = 3, Scratch = "not saved" };
			progress.Clears.Add("1-1");
			progress.save();
			Progress back = PersistantModel.restore<Progress>();
			Assert.Equal(3, back.Stage);
			Assert.Equal(new[] { "1-1" }, back.Clears);
			Assert.Null(back.Scratch);
			back.Delete();
			// After Delete, restoring finds nothing and returns null.
			Assert.Null(PersistantModel.restore<Progress>());

			SugorokuCachedData.Instance.SetTitleAnimTime(new DateTime(2026, 12, 14));
			// This model is restored under the name "Casino", and the title animation time set on
			// the instance is found there.
			Assert.True(PersistantModel.restore<SugorokuCachedData>("Casino").WasPlayTitleAnimation(new DateTime(2026, 12, 14)));
		}

		[Fact]
		public void UtilityHelpersComputeTimesHashesZipsAndTexts()
		{
			// Setting the server time 30 seconds ahead shifts CurrentTime by the same amount, give
			// or take a second.
			Utility.SetServerTime(DateTimeOffset.Now.AddSeconds(30).ToString("o"));
			Assert.InRange((Utility.CurrentTime() - DateTime.Now).TotalSeconds, 29, 31);
			Assert.Equal(new DateTime(2017, 7, 14, 2, 40, 0), Utility.UnixTimeToUTCNoOffset(1500000000));
			// The hex is upper-cased before comparing, so the helper's letter case does not
			// matter.
			Assert.Equal("5D41402ABC4B2A76B9719D911017C592", Utility.GetMd5Hash("hello").ToUpperInvariant());
			// Placeholders match property names without regard to case, and spaces inside the
			// braces are ignored: "{ item }" takes Item.
			Assert.Equal("Hello Ann, your item is Sword x3", Utility.FormatArgs("Hello {User}, your item is { item } x{Count}", new { User = "Ann", Item = "Sword", Count = 3 }));

			string file = Path.Combine(Application.temporaryCachePath, "note.txt");
			File.WriteAllText(file, "zipped text");
			string zip = Path.Combine(Application.temporaryCachePath, "note.zip");
			Utility.CompressFile(zip, file);
			var contents = new Dictionary<string, byte[]>();
			using (Stream s = File.OpenRead(zip)) Utility.ExtractZipFile(s, contents);
			Assert.Equal("zipped text", Encoding.UTF8.GetString(contents.Values.Single()));

			var names = new List<string> { "a10", "a2", "b1", "a1" };
			// Runs of digits compare by their value, so a2 sorts before a10.
			names.Sort(new Utility.NaturalSortString());
			Assert.Equal(new[] { "a1", "a2", "a10", "b1" }, names);
			Guid guid;
			// A braced GUID parses, and a cut-off one is rejected.
			Assert.True(Utility.TryParseStrToGuid("{0f8fad5b-d9cb-469f-a165-70867728950e}", out guid));
			Assert.False(Utility.TryParseStrToGuid("0f8fad5b-d9cb", out guid));
		}

		[Fact]
		public void ValidationGivesItsMessages()
		{
			int value;
			string error;
			Assert.True(ValidateUtil.ValidInt("7", out value, out error, 1, 10));
			Assert.Null(error);
			Assert.False(ValidateUtil.ValidInt("11", out value, out error, 1, 10));
			// The messages end with a space.
			Assert.Equal("must be an integer from 1 to 10 ", error);
			Assert.False(ValidateUtil.ValidInt("", out value, out error, required: true));
			Assert.Equal("This field is required", error);
			Assert.False(ValidateUtil.ValidInt("x", out value, out error, customMessage: "Enter a count"));
			Assert.Equal("Enter a count", error);
			Assert.False(ValidateUtil.ValidIntEqualOrLessthan("6", out value, out error, 5));
			Assert.Equal("must be an integer equal or less than 5 ", error);
			// Success gives an empty string, while a bad number gives a message.
			Assert.Equal("", ValidateUtil.ValidRequired("x"));
			Assert.Equal("Invalid number", ValidateUtil.ValidNumber("1.5"));
		}
	}
}
