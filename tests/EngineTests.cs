/*
 * Checks the engine loop, device loss, music restart, mouse and key states on the running test
 * game, and a failed start in a separate process. CountingPhase counts the Load, Run, Unload and
 * Restore calls the engine makes on it. Its Run returns whatever Next holds, so a test can choose
 * the next phase or end the loop with null. Each test that changes the phase or an input state
 * puts it back, so the tests after it start from the main menu.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Xunit;
using ZENVOBEX.Engine;
using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.KeyManager;
using ZENVOBEX.Engine.MainMenuPhase;
using ZENVOBEX.Engine.Resource;
using ZENVOBEX.Engine.Sound;

public class EngineTests
{
	class CountingPhase : CGamePhase
	{
		public int Loads, Runs, Unloads, Restores;
		public CPhaseReturnData Next;
		public override void Load() { Loads++; }
		public override void Restore() { Restores++; }
		public override void Unload() { Unloads++; }
		public override CPhaseReturnData Run(float fTimeDiff)
		{
			Runs++;
			base.Run(fTimeDiff);
			return Next;
		}
	}

	[Fact]
	public void StartRunsThePhaseEachFrameSwitchesToTheReturnedOneAndEndsOnNull()
	{
		TestGame.Run(() =>
		{
			Assert.True(File.Exists("errorlog.txt"));
			Assert.Equal(800, TestGame.Window.ClientSize.Width);
			CountingPhase pFirst = new CountingPhase(), pSecond = new CountingPhase();
			pFirst.Next = new CPhaseReturnData(pSecond);
			pSecond.Next = new CPhaseReturnData(pSecond);

			TestGame.Engine.GamePhase = pFirst;
			// One Frame runs pFirst, and because its result names pSecond, pFirst is unloaded and
			// pSecond loaded within that same frame.
			Assert.True(TestGame.Engine.Frame());
			Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { pFirst.Loads, pFirst.Runs, pFirst.Unloads, pSecond.Loads });
			Assert.True(TestGame.Engine.Frame());
			// Returning the same phase keeps it running without loading it again.
			Assert.Equal(new[] { 1, 1 }, new[] { pSecond.Loads, pSecond.Runs });

			pSecond.Next = null;
			// A null result makes Frame return false, and later calls also return false without
			// running the phase.
			Assert.False(TestGame.Engine.Frame());
			Assert.False(TestGame.Engine.Frame());
			Assert.Equal(2, pSecond.Runs);

			// Sets c_bGameActive back to true and returns to the main menu, so the tests after
			// this one can run frames.
			TestGame.SetField(TestGame.Engine, "c_bGameActive", true);
			TestGame.Engine.GamePhase = CMainMenu.Instance;
		});
	}

	[Fact]
	public void LostDeviceDrawsNothingUntilResetThenMeshesAndPhaseAreRestored()
	{
		TestGame.Run(() =>
		{
			CountingPhase pPhase = new CountingPhase();
			pPhase.Next = new CPhaseReturnData(pPhase);
			TestGame.Engine.GamePhase = pPhase;

			// A hidden window leaves the device lost, and no frame runs the phase.
			TestGame.Window.Hide();
			TestGame.Frames(3);
			Assert.True(CDirect3d.Instance.DeviceLost);
			Assert.Equal(0, pPhase.Runs);

			// Once the window is shown, the next frame resets the device, calls Restore once and
			// runs the phase once.
			TestGame.Window.Show();
			TestGame.Frames(1);
			Assert.False(CDirect3d.Instance.DeviceLost);
			Assert.Equal(new[] { 1, 1 }, new[] { pPhase.Restores, pPhase.Runs });

			TestGame.Engine.GamePhase = CMainMenu.Instance;
			TestGame.Frames(1);
			Assert.Contains(TestGame.LastFrame, d => d.Texture == "textures/menuback.png");
		});
	}

	[Fact]
	public void MusicThatHasStoppedIsStartedAgainEachFrame()
	{
		TestGame.Run(() =>
		{
			CMusic pMusic = (CMusic)TestGame.Field(CSoundManager.Instance, "c_pMusic");
			Assert.True(pMusic.Loaded);
			// After Play(false) and a 150 ms wait, the music has stopped; one frame starts it
			// again.
			pMusic.Play(false);
			Thread.Sleep(150);
			Assert.False(pMusic.Playing);
			TestGame.Frames(1);
			Assert.True(pMusic.Playing);
		});
	}

	[Fact]
	public void MouseButtonGoesDownPressedUpFreeAndFollowsTheSystemSwap()
	{
		TestGame.Run(() =>
		{
			CDirectMouse pMouse = CDirectMouse.Instance;
			TestGame.Raise("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			pMouse.Read();
			// Successive reads of LeftButton give 1 right after the press, then 2 while held, then
			// 3 after the release, then 0. Reading the property therefore moves its state on.
			Assert.Equal(new[] { 1, 2, 2 }, new[] { pMouse.LeftButton, pMouse.LeftButton, pMouse.LeftButton });
			TestGame.Raise("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			pMouse.Read();
			Assert.Equal(new[] { 3, 0 }, new[] { pMouse.LeftButton, pMouse.LeftButton });

			// With the swap set, a left press from the form shows up on RightButton. The swap is
			// then cleared and the button released over a frame, so later tests start with it up.
			TestGame.SetField(pMouse, "c_bSwapMouseButtons", true);
			TestGame.Raise("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			pMouse.Read();
			TestGame.SetField(pMouse, "c_bSwapMouseButtons", false);
			Assert.Equal(new[] { 0, 1 }, new[] { pMouse.LeftButton, pMouse.RightButton });
			TestGame.Raise("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			TestGame.Frames(1);
		});
	}

	[Fact]
	public void KeyHeldForTwoFramesGoesDownOnceAndUpOnRelease()
	{
		TestGame.Run(() =>
		{
			TestGame.Raise("OnKeyDown", new KeyEventArgs(Keys.F5));
			TestGame.Frames(1);
			SKeyState vFirst = CKeyManager.Instance.GetKey(Keys.F5);
			TestGame.Frames(1);
			SKeyState vSecond = CKeyManager.Instance.GetKey(Keys.F5);
			TestGame.Raise("OnKeyUp", new KeyEventArgs(Keys.F5));
			TestGame.Frames(1);
			SKeyState vReleased = CKeyManager.Instance.GetKey(Keys.F5);

			// GoingDown holds only on the first frame the key is held, and GoingUp on the frame
			// after its release.
			Assert.True(vFirst.GoingDown && vFirst.Down);
			Assert.True(!vSecond.GoingDown && vSecond.Down);
			Assert.True(vReleased.GoingUp && !vReleased.Down);

			// A code in the upper half of the chart
			TestGame.Raise("OnKeyDown", new KeyEventArgs(Keys.OemPeriod));
			TestGame.Frames(1);
			Assert.True(CKeyManager.Instance.GetKey(Keys.OemPeriod).GoingDown);
			TestGame.Raise("OnKeyUp", new KeyEventArgs(Keys.OemPeriod));
			TestGame.Frames(1);
		});
	}

	[Fact]
	public void MissingTextureStopsTheStartWithTheFileInTheLog()
	{
		// Runs Game.exe under mono in a copy of the data with the menu background deleted. Both
		// output streams are read to their end before waiting and are shown if the log check
		// fails. The process must exit with code 1 within 60 s, and its log must name the file.
		string pFolder = TestGame.CopyData();
		File.Delete(Path.Combine(pFolder, "textures/menuback.png"));
		ProcessStartInfo pStart = new ProcessStartInfo("mono", "\"" + Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Game.exe") + "\"");
		pStart.WorkingDirectory = pFolder;
		pStart.UseShellExecute = false;
		pStart.RedirectStandardOutput = true;
		pStart.RedirectStandardError = true;
		Process pGame = Process.Start(pStart);
		string pOut = pGame.StandardOutput.ReadToEnd() + pGame.StandardError.ReadToEnd();
		Assert.True(pGame.WaitForExit(60000));
		Assert.Equal(1, pGame.ExitCode);
		string pLog = File.ReadAllText(Path.Combine(pFolder, "errorlog.txt"));
		Assert.True(pLog.Contains("File: textures/menuback.png"), pLog + pOut);
	}
}
