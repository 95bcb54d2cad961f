using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class HelperTests : PlayerLoop
	{
		/// <summary>
		/// Counts the calls to OnCountDownFinish, the method the test expects the timer to call on
		/// its finishTarget, so the test can check that it arrives once.
		/// </summary>
		public class FinishCounter : MonoBehaviour
		{
			public int finished;
			void OnCountDownFinish() { finished++; }
		}

		// 512x256 ARGB32: a third of the pool's smallest capacity.
		static Texture2D Third() { return new Texture2D(512, 256, TextureFormat.ARGB32, false); }

		[Fact]
		public void TimerCountsDownThenSendsItsFinishMessageOnce()
		{
			FinishCounter target = new GameObject("Target").AddComponent<FinishCounter>();
			TimerComponent timer = new GameObject("Timer").AddComponent<TimerComponent>();
			timer.finishTarget = target.gameObject;
			timer.SetTimer(2f);
			// 15 steps of 1/30 s are 0.5 s, so a 2 s timer has 1.5 s left, a ratio of 1.5 / 2 =
			// 0.75, and 0.5 s elapsed.
			Frames(15);
			Assert.Equal(1.5f, timer.GetTimeLeft(), 3);
			Assert.Equal(0.75f, timer.GetTimeRatio(), 3);
			Assert.Equal(0.5f, timer.GetTimeElapsed(), 3);
			Assert.False(timer.IsEnd());

			// 60 more steps bring the total to 2.5 s, past the end; a count of 1 shows that the
			// finish is sent once and not on every later frame.
			Frames(60);
			Assert.Equal(1, target.finished);
			Assert.Equal(0f, timer.GetTimeLeft());
			Assert.True(timer.IsEnd() && timer.IsPaused());
		}

		[Fact]
		public void PausedTimerStandsUntilEveryPauseIsContinued()
		{
			TimerComponent timer = new GameObject("Timer").AddComponent<TimerComponent>();
			timer.SetTimer(1f);
			// With canPause false, a Pause(false) call leaves the timer running.
			timer.canPause = false;
			timer.Pause(false);
			Assert.False(timer.IsPaused());

			timer.Pause();
			timer.Pause(false);
			timer.canPause = true;
			timer.Pause(false);
			timer.Continue();
			// After one Continue, 10 frames still leave the full 1 s, so one more Continue is
			// needed.
			Frames(10);
			Assert.Equal(1f, timer.GetTimeLeft());

			timer.Continue();
			Frames(3);
			// After the second Continue, 3 steps of 1/30 s take the timer from 1 s to 0.9 s.
			Assert.Equal(0.9f, timer.GetTimeLeft(), 3);
		}

		[Fact]
		public void TexturePoolKeepsTexturesUntilFullAndClearEmptiesIt()
		{
			// Adding "a" a second time replaces the earlier texture under that key, and "b" stays
			// in the pool.
			var pool = new TexturePooling(1);
			Texture2D a = Third(), b = Third(), a2 = Third();
			pool.AddTexture("a", a);
			pool.AddTexture("b", b);
			pool.AddTexture("a", a2);
			Assert.Same(a2, pool.GetTexture2D("a"));
			Assert.Same(b, pool.GetTexture2D("b"));

			// Clear drops every entry, so later lookups return null.
			pool.Clear();
			Assert.Null(pool.GetTexture2D("a"));
			Assert.Null(pool.GetTexture2D("b"));
		}

		[Fact]
		public void FullPoolEvictsTheTextureWithTheLongestGapBetweenFetches()
		{
			var pool = new TexturePooling(TexturePooling.POOL_MIN_CAPACITY);
			pool.AddTexture("a", Third());
			// 2048x256 at 8 bits a pixel: a third too.
			pool.AddTexture("b", new Texture2D(2048, 256, TextureFormat.Alpha8, false));
			// a is fetched at frame 30 and b at frame 90, both added at frame 0; b's gap is 90
			// frames, while a's latest gap is 60 (from 30 to 90), so c's arrival evicts b.
			Frames(30);
			pool.GetTexture2D("a");
			Frames(60);
			pool.GetTexture2D("b");
			pool.GetTexture2D("a");

			pool.AddTexture("c", Third());
			Assert.Null(pool.GetTexture2D("b"));
			Assert.NotNull(pool.GetTexture2D("a"));
			Assert.NotNull(pool.GetTexture2D("c"));
		}

		[Fact]
		public void WWWImageDownloadsTheImageOnceThenReadsTheCache()
		{
			// The path media/images/banner.png under this folder answers GET /images/banner.png
			// once the server is started on data.json from the same folder.
			string folder = Path.Combine(Path.GetTempPath(), "helper-tests-server");
			Directory.CreateDirectory(Path.Combine(folder, "media", "images"));
			// A 5x3 PNG.
			File.WriteAllBytes(Path.Combine(folder, "media", "images", "banner.png"),
				Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAUAAAADCAYAAABbNsX4AAAADElEQVR42mNgoAgAAAA/AAEiK6Q9AAAAAElFTkSuQmCC"));
			File.WriteAllText(Path.Combine(folder, "data.json"), "{}");
			StartServerWith(Path.Combine(folder, "data.json"));

			// Two separate objects load the same URL; only the first may hit the server, and the
			// second must read the cached file.
			for (int i = 0; i < 2; i++)
			{
				GameObject go = new GameObject("Banner" + i);
				UITexture ui = go.AddComponent<UITexture>();
				go.AddComponent<WWWImage>().LoadImageFromCacheOrDownload("http://cdn.example/images/banner.png");
				// Loading is asynchronous, so frames run until the UITexture gets a texture; the
				// 5x3 size shows it is the decoded image.
				Assert.True(RunUntil(() => ui.mainTexture != null));
				Texture2D tex = (Texture2D)ui.mainTexture;
				Assert.Equal(new[] { 5, 3 }, new[] { tex.width, tex.height });
			}
			// The server's request list is read under a lock on it; one GET and one cached PNG
			// prove the download happened once.
			lock (Server.Requests) Assert.Equal(1, Server.Requests.Count(r => r == "GET /images/banner.png"));
			Assert.Single(Directory.GetFiles(Application.temporaryCachePath, "*.png"));
		}
	}
}
