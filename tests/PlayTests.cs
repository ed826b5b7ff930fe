/*
 * Checks ball physics in worlds built from outlines, point gravity falloff, and where the ball
 * starts and returns to in levels saved by the editor. Box builds a rectangle outline, centres it
 * and realises it. World writes outlines as the editor saves them and reads them into a
 * CWorldManager with one omni gravity and the ball. Run steps a world at 1/60 s per update. Play
 * saves a level from the editor with a ground and gravity and switches to the play phase on it.
 */
using System.Collections;
using System.IO;

using Xunit;
using ZENVOBEX.Engine.EditorPhase;
using ZENVOBEX.Engine.MainMenuPhase;
using ZENVOBEX.Engine.Math;
using ZENVOBEX.Engine.Objects;
using ZENVOBEX.Engine.PlayLevel;

public class PlayTests
{
	/// <summary>
	/// Corners go (left,bottom), (right,bottom), (right,top), (left,top). The flag is set after
	/// realising; 2 is what the editor's Deadly item gives.
	/// </summary>
	static COutline Box(float fLeft, float fBottom, float fRight, float fTop, byte iFlag = 0)
	{
		COutline pOutline = new COutline(0, 0, new CPoint(fLeft, fBottom));
		pOutline.AddPoint(new CPoint(fRight, fBottom));
		pOutline.AddPoint(new CPoint(fRight, fTop));
		pOutline.AddPoint(new CPoint(fLeft, fTop));
		pOutline.Center();
		pOutline.Realise();
		pOutline.Flag = iFlag;
		return pOutline;
	}

	/// <summary>
	/// A world read from outlines as the editor writes them, with a ball in it.
	/// </summary>
	static CWorldManager World(CPlayerSphere pBall, float fGravity, params COutline[] pOutlines)
	{
		MemoryStream pStream = new MemoryStream();
		BinaryWriter pWriter = new BinaryWriter(pStream);
		// A ushort outline count comes first, then each outline as WriteToFile writes it.
		pWriter.Write((ushort)pOutlines.Length);
		foreach (COutline pOutline in pOutlines)
			pOutline.WriteToFile(pWriter);
		pStream.Position = 0;
		CWorldManager pWorld = new CWorldManager(new BinaryReader(pStream));
		// After position 0,0, the omni gravity's values are 0 and fGravity, read as ForceX and
		// ForceY.
		pWorld.SetForces(new CObjectForce[] { new CObjectOmniGravity(EditorTests.Reader(0, 0, 0, fGravity)) });
		pWorld.SetSaves(new CObject[0]);
		pWorld.SetDynamicObject(0, pBall);
		return pWorld;
	}

	static void Run(CWorldManager pWorld, int iFrames)
	{
		for (int n = 0; n < iFrames; n++)
			pWorld.Update(1 / 60f);
	}

	[Fact]
	public void BallDroppedOnGroundSettlesOnItAndJumpsOnceFromIt()
	{
		CPlayerSphere pBall = new CPlayerSphere();
		pBall.ForceLocation(new Vector3(0, 5, 0));
		CWorldManager pWorld = World(pBall, -9.8f, Box(-20, -2, 20, 0));
		// 300 updates, five seconds, let the ball fall onto the ground top at y 0 and settle with
		// its centre between 1 and 1.2.
		Run(pWorld, 300);

		Assert.InRange(pBall.LocationY, 1f, 1.2f);
		// A first jump succeeds with upward speed above 1. A second jump right after it is
		// refused.
		Assert.True(pBall.Jump(pWorld));
		Assert.True(pBall.Speed.y > 1);
		Assert.False(pBall.Jump(pWorld));
	}

	[Theory]
	[InlineData(-6, 10)]
	[InlineData(6, -10)]
	public void BallThrownAtEitherSideOfABlockBouncesBack(float fX, float fSpeed)
	{
		CPlayerSphere pBall = new CPlayerSphere();
		pBall.ForceLocation(new Vector3(fX, 0, 0));
		// With no gravity, the ball starts 6 from a block 4 wide, on either side, and moves toward
		// it at 10. After one second its speed must point away from the block and it must be more
		// than 3 from the centre.
		pBall.ForceSpeed(fSpeed, 0);
		CWorldManager pWorld = World(pBall, 0, Box(-2, -2, 2, 2));
		Run(pWorld, 60);

		Assert.True(pBall.Speed.x * fSpeed < 0);
		Assert.True(System.Math.Abs(pBall.LocationX) > 3);
	}

	[Fact]
	public void PointGravityWithFalloffPullsLessAtTheEndOfItsBand()
	{
		// After position 0,0 come force -10, start 5 and falloff 5. Within 5 the full -10 acts,
		// from 5 to 10 the force shrinks, and beyond 10 it is 0.
		CObjectPointGravity pGravity = new CObjectPointGravity(EditorTests.Reader(0, 0, -10, 5, 5));
		Assert.True(pGravity.getForce(9.5f, 0).Normal < pGravity.getForce(5.5f, 0).Normal);
		Assert.True(pGravity.getForce(5.5f, 0).x < 0);
		Assert.Equal(0, pGravity.getForce(10.5f, 0).Normal);
		// Force inside the start, and a tenth less a tenth of the way into the band
		Assert.Equal(new[] { -10f, -9f }, new[] { pGravity.getForce(2, 0).x, pGravity.getForce(5.5f, 0).x });
	}

	/// <summary>
	/// Writes a level with the editor's own save and starts playing it.
	/// </summary>
	static CPlayLevelPhase Play(string pName, COutline pGround, params float[] pStart)
	{
		EditorTests.OpenEditor(pName);
		((COutlineManager)TestGame.Field(CEditor.Instance, "c_pOutlineManager")).AddOutline(pGround);
		CObjectManager pObjects = (CObjectManager)TestGame.Field(CEditor.Instance, "c_pObjectManager");
		((ArrayList)TestGame.Field(pObjects, "c_pObjects")).Add(new CObjectOmniGravity(EditorTests.Reader(0, 0, 0, -9.8f)));
		// Without start values no Start Point is placed.
		if (pStart.Length > 0)
			pObjects.GetNewObject("Start Point").Place(pStart[0], pStart[1]);
		TestGame.ClickItem((ZENVOBEX.Engine.JMenu.CMenu)TestGame.Field(CEditor.Instance, "c_pTopMenu"), "Save");

		// Switches through the main menu to the play phase with StartLevel set, as OpenEditor does
		// for the editor.
		TestGame.Engine.GamePhase = CMainMenu.Instance;
		CPlayLevelPhase.Instance.StartLevel = pName;
		TestGame.Engine.GamePhase = CPlayLevelPhase.Instance;
		return CPlayLevelPhase.Instance;
	}

	[Fact]
	public void TouchingADeadlyOutlineBringsTheBallBackToTheCheckpoint()
	{
		TestGame.Run(() =>
		{
			// A deadly ground with its top at y 0, and the start point at (0,5).
			CPlayLevelPhase pPhase = Play("Deadly", Box(-20, -2, 20, 0, 2), 0, 5);
			CPlayerSphere pBall = (CPlayerSphere)TestGame.Field(pPhase, "c_pSphere");
			float fLowest = 5;
			int n;
			// The loop stops once the ball has been below 2 and is back at 4.9 or higher, or after
			// 300 updates.
			for (n = 0; n < 300 && (fLowest > 2 || pBall.LocationY < 4.9f); n++)
			{
				pPhase.Run(1 / 60f);
				fLowest = System.Math.Min(fLowest, pBall.LocationY);
			}

			Assert.True(n < 300);
			Assert.Equal(0, pBall.LocationX, 3);
			Assert.False(pBall.Dieing);
			Assert.Equal(2, TestGame.Field(pPhase, "c_iBallFade"));
			TestGame.Engine.GamePhase = CMainMenu.Instance;
		});
	}

	[Fact]
	public void LevelWithoutAStartPointPutsTheBallAtTheOrigin()
	{
		TestGame.Run(() =>
		{
			CPlayLevelPhase pPhase = Play("NoStart", Box(-20, -12, 20, -10));
			CPlayerSphere pBall = (CPlayerSphere)TestGame.Field(pPhase, "c_pSphere");

			// The ground lies 10 below the origin, and the ball is expected exactly at the origin
			// when play starts.
			Assert.Equal(new[] { 0f, 0f }, new[] { pBall.LocationX, pBall.LocationY });
			TestGame.Engine.GamePhase = CMainMenu.Instance;
		});
	}
}
