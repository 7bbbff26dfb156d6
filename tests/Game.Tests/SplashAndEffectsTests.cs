/*
 * Tests for the splash screen and for the Fx effects. The splash tests run the game from a
 * temporary folder that links the repo's Assets, and place PNG files written by WritePng in a
 * splash folder there. The effect tests build a bare object after an engine reset, queue effects
 * on its processor and advance time with Player.Run, then check the transform.
 */
using System;
using System.IO;
using System.IO.Compression;
using Fx;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SplashAndEffectsTests
	{
		static void WritePng(string path, int width, int height)
		{
			// Each row is one filter byte plus 3 bytes per pixel, all zero, which gives an
			// all-black RGB image.
			var raw = new byte[height * (1 + width * 3)];
			var data = new MemoryStream();
			using (var z = new ZLibStream(data, CompressionLevel.Fastest, true))
				z.Write(raw, 0, raw.Length);
			var file = new MemoryStream();
			file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			void Chunk(string type, byte[] body)
			{
				var len = BitConverter.GetBytes(body.Length);
				// Chunk lengths are written big-endian, so the little-endian bytes from
				// BitConverter are reversed.
				Array.Reverse(len);
				file.Write(len);
				file.Write(System.Text.Encoding.ASCII.GetBytes(type));
				file.Write(body);
				file.Write(new byte[4]);
			}
			var header = new byte[13];
			// Width takes header bytes 2 and 3 and height only byte 7, so only heights up to 255
			// come out right; bit depth 8 with color type 2 is RGB, matching the three bytes per
			// pixel in raw.
			header[3] = (byte)(width >> 0 & 0xff);
			header[2] = (byte)(width >> 8);
			header[7] = (byte)height;
			header[8] = 8;
			header[9] = 2;
			Chunk("IHDR", header);
			Chunk("IDAT", data.ToArray());
			Chunk("IEND", new byte[0]);
			File.WriteAllBytes(path, file.ToArray());
		}

		static void InFolderWithSplashes(Action<string> test)
		{
			var root = Directory.CreateTempSubdirectory().FullName;
			var repoAssets = Application.dataPath;
			var old = Directory.GetCurrentDirectory();
			// The link lets the game still find its Assets while splash files are looked up
			// relative to the temporary current folder.
			Directory.CreateSymbolicLink(Path.Combine(root, "Assets"), repoAssets);
			Directory.SetCurrentDirectory(root);
			try
			{
				test(root);
			}
			finally
			{
				// The previous folder is restored before the delete, since the temp folder cannot
				// be deleted while it is the current one.
				Directory.SetCurrentDirectory(old);
				Directory.Delete(root, true);
			}
		}

		[Fact]
		public void SplashShowsEachImageThenTheMap()
		{
			InFolderWithSplashes(root =>
			{
				Directory.CreateDirectory(Path.Combine(root, "splash"));
				WritePng(Path.Combine(root, "splash", "a.png"), 64, 32);
				WritePng(Path.Combine(root, "splash", "b.png"), 40, 30);
				TestGame.Start();
				// The first image shows at its own size, a tap moves on to the next one, and after
				// 6 more seconds the map is loaded.
				Assert.Contains("image Canvas/Splash: 64x32", TestGame.Do("look"));
				Assert.Contains("image Canvas/Splash: 40x30", TestGame.Do("tap Canvas/Splash", "look"));
				Assert.StartsWith("scene: Map", TestGame.Do("wait 6", "look"));
			});
		}

		[Fact]
		public void WithoutSplashFolderTheMapComesAtOnce()
		{
			InFolderWithSplashes(root =>
			{
				TestGame.Start();
				Assert.StartsWith("scene: Map", TestGame.Do("look"));
			});
		}

		static GameObject NewObject()
		{
			// Engine.Reset clears the previous test's objects and effects before the new object is
			// made.
			Engine.Reset();
			return new GameObject("fx");
		}

		[Fact]
		public void MoveReachesItsTargetAlongItsEasing()
		{
			var go = NewObject();
			FxManager.GetEffectProc(go).AddEffect(new FxMove(go, 1f) { from = Vector3.zero, to = new Vector3(4, 0, 0), transitionFunction = Transitions.easeIn });
			Player.Run(0.5f);
			// With easeIn, halfway through the time the object has moved 1 of the 4 units, a
			// quarter of the way.
			Assert.Equal(1f, go.transform.position.x, 3);
			Player.Run(0.5f);
			Assert.Equal(4f, go.transform.position.x, 3);
		}

		[Theory]
		[InlineData(false, 1f)]
		[InlineData(true, 1.4f)]
		public void EffectsWaitForTheOneBeforeUnlessItIsNext(bool isNext, float scaleAtFifth)
		{
			var go = NewObject();
			var proc = FxManager.GetEffectProc(go);
			// Without isNext the scale waits for the 0.5 s move, so at 0.2 s it is still 1; with
			// isNext it starts at once, reaching 1 + 0.2 / 0.5 = 1.4.
			proc.AddEffect(new FxMove(go, 0.5f) { from = Vector3.zero, to = Vector3.one, isNext = isNext });
			proc.AddEffect(new FxScale(go, 0.5f) { from = Vector3.one, to = Vector3.one * 2 });
			Player.Run(0.2f);
			Assert.Equal(scaleAtFifth, go.transform.localScale.x, 3);
			Player.Run(0.8f);
			Assert.Equal(2f, go.transform.localScale.x, 3);
		}

		[Fact]
		public void AContainerRunsItsChildrenOnceAndDoneEndsTheChildrenItQueues()
		{
			var go = NewObject();
			var proc = FxManager.GetEffectProc(go);
			int runs = 0;
			// Its time ends within a frame, not on one.
			var box = new FxContainer(go, 0.45f);
			box.list.Add(new FxMove(go, 0.2f) { to = Vector3.one, onComplete = () => runs++ });
			proc.AddEffect(box);
			Player.Run(1.5f);
			// The child is run once, and once the container ends nothing is left on the processor.
			Assert.Equal(1, runs);
			Assert.False(proc.haveFx);

			// A container not started yet, behind another effect: Done starts it, and its children end as well.
			box = new FxContainer(go, 0.5f);
			box.list.Add(new FxMove(go, 0.2f) { to = Vector3.one * 2, onComplete = () => runs++ });
			proc.AddEffect(new FxMove(go, 1f));
			proc.AddEffect(box);
			// DoneEffects finishes every queued effect, including a container that has not
			// started, so its child runs (runs = 2) and the move ends at x = 2.
			proc.DoneEffects();
			Assert.Equal(2, runs);
			Assert.Equal(2f, go.transform.position.x);
		}

		[Fact]
		public void AShiverKeepsTheObjectsDepth()
		{
			var go = NewObject();
			go.transform.localPosition = new Vector3(1, 2, 5);
			FxManager.GetEffectProc(go).AddEffect(new FxShiver(go, 1f));
			Player.Run(0.25f);
			// Shaking moves the object only in x and y, so z stays 5.
			Assert.Equal(5f, go.transform.localPosition.z);
		}

		[Fact]
		public void PingPongComesBack()
		{
			var go = NewObject();
			var proc = FxManager.GetEffectProc(go);
			proc.AddEffect(new FxMove(go, 1f) { from = Vector3.zero, to = new Vector3(4, 0, 0), loopType = LoopType.PingPong });
			Player.Run(1.8f);
			// After 1 s out to x = 4, another 0.8 s back gives 4 - 0.8 × 4 = 0.8, and the looping
			// effect is still queued.
			Assert.Equal(0.8f, go.transform.position.x, 2);
			Assert.True(proc.haveFx);
		}
	}
}
