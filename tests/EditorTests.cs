/*
 * Drives the level editor through its menus, mouse clicks and keys, then checks outlines, objects,
 * props, saving and loading, the object property menu and the mesh list. Each test runs its body
 * inside TestGame.Run. The helpers read the editor's private fields by name through
 * TestGame.Field, so a renamed field or a changed field type breaks them. Positions are given in
 * level units and divided by K before a click. Tests that leave the editor or the play phase as
 * the engine's phase set the main menu back at their end.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Xunit;
using ZENVOBEX.Engine.EditorPhase;
using ZENVOBEX.Engine.JMenu;
using ZENVOBEX.Engine.MainMenuPhase;
using ZENVOBEX.Engine.Mesh;
using ZENVOBEX.Engine.Objects;

public class EditorTests
{
	// Level units per screen unit with the camera 40 in front of the level
	const float K = 16.5685f;

	/// <summary>
	/// With bNew set, an empty file is written under levels/ so the editor opens a blank level.
	/// With bNew false, the file already there is loaded as it was saved. The level name is set on
	/// the editor while the main menu is the phase, and only then is the editor switched to.
	/// </summary>
	internal static CEditor OpenEditor(string pName, bool bNew = true)
	{
		if (bNew)
			File.WriteAllBytes("levels/" + pName, new byte[0]);
		TestGame.Engine.GamePhase = CMainMenu.Instance;
		CEditor.Instance.EditLevel = pName;
		TestGame.Engine.GamePhase = CEditor.Instance;
		return CEditor.Instance;
	}

	/// <summary>
	/// Every helper below goes through this lookup by field name, and their casts assume the
	/// field's current type.
	/// </summary>
	static object Editor(string pField)
	{
		return TestGame.Field(CEditor.Instance, pField);
	}

	static CMenu EditorMenu(string pField)
	{
		return (CMenu)Editor(pField);
	}

	static COutlineManager Outlines
	{
		get { return (COutlineManager)Editor("c_pOutlineManager"); }
	}

	static ArrayList OutlineList
	{
		get { return (ArrayList)TestGame.Field(Outlines, "c_pOutlines"); }
	}

	/// <summary>
	/// Dividing by K turns a level position into the screen units TestGame.Click takes; for
	/// example, level x 16.5685 becomes screen x 1.
	/// </summary>
	static void ClickLevel(float fX, float fY)
	{
		TestGame.Click(fX / K, fY / K);
	}

	/// <summary>
	/// Clicks the four corners in turn around the square, starting at (fX - fHalf, fY - fHalf);
	/// DrawSquare(2, 2, 3) clicks (-1,-1), (5,-1), (5,5) and (-1,5). "Finish outline" closes the
	/// outline, and the new outline is taken as the last entry in the manager's list.
	/// </summary>
	static COutline DrawSquare(float fX, float fY, float fHalf)
	{
		ClickLevel(fX - fHalf, fY - fHalf);
		ClickLevel(fX + fHalf, fY - fHalf);
		ClickLevel(fX + fHalf, fY + fHalf);
		ClickLevel(fX - fHalf, fY + fHalf);
		TestGame.ClickItem(EditorMenu("c_pOutlineEdit"), "Finish outline");
		return (COutline)OutlineList[OutlineList.Count - 1];
	}

	[Fact]
	public void OutlineDrawnByClicksIsRealisedIntoTrianglesAndAnInset()
	{
		TestGame.Run(() =>
		{
			OpenEditor("Drawn");
			COutline pOutline = DrawSquare(2, 2, 3);

			// One outline holding the four clicked points, realised into 6 triangles, with nothing
			// left to update.
			Assert.Equal(new[] { 1, 4, 6 }, new[] { OutlineList.Count, pOutline.Count, pOutline.TriCount });
			Assert.False(pOutline.NeedUpdate);
			// Its position is the centre of the points
			Assert.InRange(pOutline.X, 1.9f, 2.1f);
			Assert.InRange(pOutline.Y, 1.9f, 2.1f);
			for (int i = 0; i < 4; i++)
			{
				// Each point stays where it was clicked, its inset a quarter further in.
				CPoint pPoint = pOutline.GetPoint(i), pInset = pOutline.GetInsetPoint(i);
				// Point offsets are relative to the outline's position, so adding X or Y gives the
				// clicked level coordinate. With half size 3, each corner lies 3 from (2,2) on
				// each axis and each inset about 2.75.
				Assert.InRange(System.Math.Abs(pOutline.X + pPoint.X - 2), 2.9f, 3.1f);
				Assert.InRange(System.Math.Abs(pOutline.Y + pPoint.Y - 2), 2.9f, 3.1f);
				Assert.InRange(System.Math.Abs(pOutline.X + pInset.X - 2), 2.65f, 2.85f);
				Assert.InRange(System.Math.Abs(pOutline.Y + pInset.Y - 2), 2.65f, 2.85f);
			}
			TestGame.Frames(1);
			// After one frame, some untextured draw call carries 2 + 2 + 4 * 2 = 12 primitives.
			Assert.Contains(TestGame.LastFrame, d => d.Texture == null && d.PrimitiveCount == 2 + 2 + 4 * 2);
		});
	}

	[Fact]
	public void DraggingAPointRealisesOnlyItsOutline()
	{
		TestGame.Run(() =>
		{
			OpenEditor("Dragged");
			// The two squares are 12 apart, so a drag at the left one's corner cannot reach the
			// right one.
			COutline pMoved = DrawSquare(-6, 0, 2), pStill = DrawSquare(6, 0, 2);
			object pMovedTriangles = TestGame.Field(pMoved, "c_pTriangles"), pStillTriangles = TestGame.Field(pStill, "c_pTriangles");

			// Presses at (-8,-2), the corner of the left square (centre -6,0, half size 2), and
			// releases at (-9,-3).
			TestGame.MoveTo(-8 / K, -2 / K);
			TestGame.Button(true);
			TestGame.MoveTo(-9 / K, -3 / K);
			TestGame.Button(false);

			// Some point of the moved outline now lies within 0.2, summed over both axes, of
			// (-9,-3).
			Assert.Contains(Enumerable.Range(0, 4).Select(pMoved.GetPoint), p => System.Math.Abs(pMoved.X + p.X + 9) + System.Math.Abs(pMoved.Y + p.Y + 3) < .2f);
			// A new triangle list on the dragged outline and the same one on the other outline
			// show that only the dragged outline was rebuilt.
			Assert.NotSame(pMovedTriangles, TestGame.Field(pMoved, "c_pTriangles"));
			Assert.Same(pStillTriangles, TestGame.Field(pStill, "c_pTriangles"));
			Assert.False(pMoved.NeedUpdate);
		});
	}

	[Fact]
	public void SelectAtPointPrefersAPointToTheAreaAroundIt()
	{
		TestGame.Run(() =>
		{
			OpenEditor("Select");
			COutline pOutline = DrawSquare(0, 0, 3);

			// (-2.7,-2.7) is 0.3 from the corner (-3,-3) on each axis. With 1 as the third
			// argument the corner point is picked, and with 0 the outline around it. At the
			// centre, with 1, no point is near enough, so the outline is returned.
			Assert.IsType<CPoint>(Outlines.SelectAtPoint(-2.7f, -2.7f, 1));
			Assert.Same(pOutline, Outlines.SelectAtPoint(-2.7f, -2.7f, 0));
			Assert.Same(pOutline, Outlines.SelectAtPoint(0, 0, 1));
		});
	}

	[Fact]
	public void RemovedOutlineIsNeitherPickedNorDrawn()
	{
		TestGame.Run(() =>
		{
			OpenEditor("Removed");
			DrawSquare(0, 0, 3);
			// A click inside the square selects it, and "Remove outline" then acts on it.
			ClickLevel(.5f, .5f);
			TestGame.ClickItem(EditorMenu("c_pOutlineEdit"), "Remove outline");

			Assert.Null(Outlines.SelectAtPoint(.5f, .5f, 1));
			Assert.DoesNotContain(TestGame.LastFrame, d => d.Texture == null);
		});
	}

	[Fact]
	public void SavedLevelLoadsBackTheSame()
	{
		TestGame.Run(() =>
		{
			OpenEditor("Saved");
			DrawSquare(0, -5, 3);
			// Marks the outline as deadly; after the reload its Flag reads 2.
			TestGame.ClickItem(EditorMenu("c_pOutlineEdit"), "Deadly");
			TestGame.ClickItem(EditorMenu("c_pTopMenu"), "Objects and props");
			// Creates an object of each of the first four kinds in the create list, at level x -6,
			// -2, 2 and 6 on y 4.
			for (int i = 0; i < 4; i++)
			{
				TestGame.ClickItem(EditorMenu("c_pObjectEdit"), "New object");
				TestGame.ClickItem(EditorMenu("c_pCreateObject"), "list", i);
				TestGame.ClickItem(EditorMenu("c_pCreateObject"), "Create");
				ClickLevel(-6 + 4 * i, 4);
			}
			// Clicks the third object again, the kind read back later as Omni Gravity. Back
			// removes the character before the caret, -9.8 is typed, and Enter ends the edit.
			ClickLevel(2, 4);
			TestGame.ClickItem(EditorMenu("c_pProperties"), "Force Y");
			TestGame.Key(Keys.Back);
			TestGame.Type("-9.8");
			TestGame.Key(Keys.Enter);
			// Places the first two props at (-8,-9) and (8,-9).
			for (int i = 0; i < 2; i++)
			{
				TestGame.ClickItem(EditorMenu("c_pPropEdit"), "list", i);
				TestGame.ClickItem(EditorMenu("c_pPropEdit"), "Place");
				ClickLevel(-8 + 16 * i, -9);
			}
			TestGame.Key(Keys.R);
			TestGame.Key(Keys.Z);
			// Right is held for three frames; the camera x saved with the level is expected to be
			// positive.
			TestGame.Raise("OnKeyDown", new KeyEventArgs(Keys.Right));
			TestGame.Frames(3);
			TestGame.Raise("OnKeyUp", new KeyEventArgs(Keys.Right));
			TestGame.ClickItem(EditorMenu("c_pTopMenu"), "Save");
			byte[] pSaved = File.ReadAllBytes("levels/Saved");
			// The camera x is read before reloading, to be compared with the value loaded back.
			float fCamX = (float)Editor("c_fCamX");

			// The saved file is loaded twice in a row, and the counts below expect the second load
			// not to add to what the first loaded: 1 outline, 4 objects and 2 props.
			OpenEditor("Saved", false);
			OpenEditor("Saved", false);
			// Renaming the edited level makes Save write a second file, which must match the first
			// save byte for byte.
			TestGame.SetField(CEditor.Instance, "c_pEditLevel", "Again");
			TestGame.ClickItem(EditorMenu("c_pTopMenu"), "Save");

			Assert.True(fCamX > 0);
			Assert.Equal(fCamX, (float)Editor("c_fCamX"));
			Assert.Equal(-9.8f, ((CObjectOmniGravity)((CObjectManager)Editor("c_pObjectManager")).GetByName("Omni Gravity")).ForceY);
			Assert.Equal(new[] { 1, 2 }, new[] { OutlineList.Count, ((COutline)OutlineList[0]).Flag });
			Assert.Equal(pSaved, File.ReadAllBytes("levels/Again"));
			Assert.Equal(4, ((ArrayList)TestGame.Field(Editor("c_pObjectManager"), "c_pObjects")).Count);
			Assert.Equal(2, ((ArrayList)TestGame.Field(CMeshManager.Instance, "c_pPlacedMeshes")).Count);
			TestGame.Engine.GamePhase = CMainMenu.Instance;
		});
	}

	[Fact]
	public void PropertyTypingEndedByAClickOnTheLevelIsKept()
	{
		TestGame.Run(() =>
		{
			OpenEditor("Clicked");
			TestGame.ClickItem(EditorMenu("c_pTopMenu"), "Objects and props");
			TestGame.ClickItem(EditorMenu("c_pObjectEdit"), "New object");
			TestGame.ClickItem(EditorMenu("c_pCreateObject"), "list", 2);
			TestGame.ClickItem(EditorMenu("c_pCreateObject"), "Create");
			// Back removes the character before the caret and 7 is typed without Enter. The click
			// on the level at (0,-8) must end the edit and keep the 7.
			ClickLevel(0, 4);
			CObjectOmniGravity pObject = (CObjectOmniGravity)Editor("c_pEditObject");
			TestGame.ClickItem(EditorMenu("c_pProperties"), "Force X");
			TestGame.Key(Keys.Back);
			TestGame.Type("7");
			ClickLevel(0, -8);

			Assert.Equal(7f, pObject.ForceX);
			TestGame.Engine.GamePhase = CMainMenu.Instance;
		});
	}

	/// <summary>
	/// Writes each float as 4 bytes with BinaryWriter and rewinds the stream, so object
	/// constructors can read it back from the start. Reader(0, 0, 1.5f, -2) holds 16 bytes.
	/// </summary>
	internal static BinaryReader Reader(params float[] pValues)
	{
		MemoryStream pStream = new MemoryStream();
		BinaryWriter pWriter = new BinaryWriter(pStream);
		foreach (float fValue in pValues)
			pWriter.Write(fValue);
		pStream.Position = 0;
		return new BinaryReader(pStream);
	}

	[Fact]
	public void SetMenuReadsBackWhatGetMenuWroteAndKeepsWhatIsNoNumber()
	{
		TestGame.Run(() =>
		{
			CMenu pMenu = new CMenu(CMainMenu.Instance.ResourceGroup, "Properties", 0, 0, 1, 1, .1f);
			// Each object reads position 0,0 followed by its values: two for the omni gravity and
			// three for the other two objects.
			CObject[] pObjects = { new CObjectStartPoint(Reader(0, 0, 1.5f, -2, 3)), new CObjectOmniGravity(Reader(0, 0, 1.5f, -2)), new CObjectPointGravity(Reader(0, 0, 1.5f, -2, 3)) };
			foreach (CObject pObject in pObjects)
			{
				pObject.getMenu(pMenu);
				// Records the textbar values the object wrote into the menu: the first two for the
				// omni gravity, three for the others.
				string[] pWritten = Enumerable.Range(0, pObject is CObjectOmniGravity ? 2 : 3).Select(i => ((CMenuTextbar)pMenu.GetItem(i)).Value).ToArray();
				((CMenuTextbar)pMenu.GetItem(0)).RealValue.Append("x");
				((CMenuTextbar)pMenu.GetItem(1)).RealValue.Replace("-2", "-0.25");
				// Item 0 now holds "1.5x", which is no number, and item 1 holds "-0.25". After
				// setMenu and getMenu, item 0 shows 1.5 again and item 1 shows -0.25.
				pObject.setMenu(pMenu);
				pObject.getMenu(pMenu);

				Assert.Equal(new[] { "1.5", "-2" }, pWritten.Take(2));
				Assert.Equal("1.5", ((CMenuTextbar)pMenu.GetItem(0)).Value);
				Assert.Equal("-0.25", ((CMenuTextbar)pMenu.GetItem(1)).Value);
			}
			// The point gravity's third value, 3, is read back as its falloff length.
			Assert.Equal(3, ((CObjectPointGravity)pObjects[2]).FalloffLength);
			pMenu.Dispose();
		});
	}

	[Fact]
	public void MeshListFileGivesTheNamesAndMeshesWithTheirSizes()
	{
		TestGame.Run(() =>
		{
			CGameMesh[] pMeshes = (CGameMesh[])TestGame.Field(CMeshManager.Instance, "c_pMeshes");
			Assert.Equal(new[] { "Crate", "Rock" }, CMeshManager.Instance.NameList);
			// Vertex and face sizes in list order: Crate has 4 and 2, Rock has 3 and 1.
			Assert.Equal(new[] { 4, 2, 3, 1 }, pMeshes.SelectMany(m => new[] { m.VertSize, m.FaceSize }));
		});
	}

	[Fact]
	public void PropPlacedByNameGoesBesideTheOthersOfItsMesh()
	{
		TestGame.Run(() =>
		{
			CMeshManager pManager = CMeshManager.Instance;
			pManager.Clear();
			CPlacedMesh pFirst = pManager.PlaceNewMesh("Crate"), pRock = pManager.PlaceNewMesh("Rock"), pSecond = pManager.PlaceNewMesh("Crate");

			// The second crate comes first, ahead of the first crate and then the rock. A new prop
			// goes in front of the others that use its mesh.
			Assert.Equal(new[] { pSecond, pFirst, pRock }, ((ArrayList)TestGame.Field(pManager, "c_pPlacedMeshes")).Cast<CPlacedMesh>());
			pManager.Clear();
		});
	}
}
