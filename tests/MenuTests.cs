/*
 * Checks text drawing, menu lists, texture sharing, mesh buffers and the main menu's level menus.
 * Each check reads the draw calls the test game recorded or the phase the engine holds afterwards.
 * BufferMesh exposes the pointer a CMesh keeps at NOGC, so a test can see whether recreating
 * meshes swaps the buffer. OpenNewLevelMenu goes from the main menu to the new level's name box
 * and presses Back nine times there. The typing tests then type into that box.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Xunit;
using ZENVOBEX.Engine;
using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.EditorPhase;
using ZENVOBEX.Engine.JMenu;
using ZENVOBEX.Engine.MainMenuPhase;
using ZENVOBEX.Engine.PlayLevel;
using ZENVOBEX.Engine.Resource;

public unsafe class MenuTests
{
	class BufferMesh : CMesh
	{
		/// <summary>
		/// A 48-byte write-only mesh in the managed pool.
		/// </summary>
		public BufferMesh() : base(CMainMenu.Instance.ResourceGroup, 48, D3D9.D3DUSAGE_WRITEONLY, 0, D3D9.D3DPOOL_MANAGED) { }
		/// <summary>
		/// Reads the pointer stored at the start of NOGC.
		/// </summary>
		public void* Buffer { get { return *(void**)NOGC; } }
	}

	static CMenu Menu(string pField)
	{
		return (CMenu)TestGame.Field(CMainMenu.Instance, pField);
	}

	static object Phase
	{
		get { return TestGame.Field(TestGame.Engine, "c_pGamePhase"); }
	}

	[Fact]
	public void TextWrittenTwiceInOneFrameStaysWithinTheBuffer()
	{
		TestGame.Run(() =>
		{
			CTextwriter pWriter = new CTextwriter(CMainMenu.Instance.ResourceGroup, 10);
			// Three texts are drawn in one frame with a writer of size 10. Each draw starts at
			// vertex 0. Eight letters give 16 primitives, two per letter, and the sixteen-letter
			// text gives 20, so only 10 letters are drawn.
			CDirect3d.Instance.BeginFrame(0);
			pWriter.RenderText("abcdefgh", 0, 0, 2, 0, 0.1f);
			pWriter.RenderText("abcdefgh", 0, 0, 2, 0, 0.1f);
			pWriter.RenderText("abcdefghijklmnop", 0, 0, 2, 0, 0.1f);
			CDirect3d.Instance.EndFrame();
			pWriter.Dispose();

			Assert.Equal(new[] { 0, 16, 0, 16, 0, 20 }, TestGame.LastFrame.SelectMany(d => new[] { d.StartVertex, d.PrimitiveCount }));
		});
	}

	[Fact]
	public void ListShowsTheRowsFromScrollWithTheChoiceMarked()
	{
		TestGame.Run(() =>
		{
			CMenu pMenu = new CMenu(CMainMenu.Instance.ResourceGroup, "List", -.5f, -.5f, 1, 1, .1f);
			CMenuList pList = new CMenuList(new[] { "a", "bb", "ccc", "dddd", "eeeee", "ffffff" }, 3);
			pMenu.AddItem(pList);
			pMenu.Visible = true;
			// Scroll 2 makes "ccc" the first row shown, and Choice 3, "dddd", is the second row
			// shown.
			pList.Scroll = 2;
			pList.Choice = 3;
			// Font draws count two primitives per letter: "ccc" gives 6, "dddd" 8 and "eeeee" 10.
			CDirect3d.Instance.BeginFrame(0);
			pMenu.Render(true);
			CDirect3d.Instance.EndFrame();
			pMenu.Dispose();

			// After back, title bar, close box and title: the rows, the second one marked, then the
			// scroll buttons
			Assert.Equal(new[] { "font 6", "menufront 12", "font 8", "font 10", "menufront 12", "menufront 12" },
				TestGame.LastFrame.Skip(4).Select(d => d.Texture == "textures/font.png" ? "font " + d.PrimitiveCount : "menufront " + d.StartVertex));
		});
	}

	[Fact]
	public void SameTextureFileGivesTheSameTexture()
	{
		TestGame.Run(() =>
		{
			CTexture pFirst = CTexture.getTexture("textures/rock.png", CMainMenu.Instance.ResourceGroup);
			Assert.Same(pFirst, CTexture.getTexture("textures/rock.png", CMainMenu.Instance.ResourceGroup));
			Assert.NotSame(pFirst, CTexture.getTexture("textures/crate.png", CMainMenu.Instance.ResourceGroup));
		});
	}

	[Fact]
	public void MenuBelowAStalledOneIsDrawnDark()
	{
		TestGame.Run(() =>
		{
			TestGame.Engine.GamePhase = CMainMenu.Instance;
			TestGame.Frames(1);
			Assert.Equal(0, TestGame.LastFrame.First(d => d.Texture == "textures/menuback.png").StartVertex);

			// Alone, the main menu's background draw starts at vertex 0. Once Play level opens a
			// menu over it, the background draws start at vertices 6 and then 0.
			TestGame.ClickItem(Menu("c_pMainMenu"), "Play level");
			var pBacks = TestGame.LastFrame.Where(d => d.Texture == "textures/menuback.png").ToList();
			Assert.Equal(new[] { 6, 0 }, pBacks.Select(d => d.StartVertex));
		});
	}

	[Fact]
	public void RecreatingTheMeshesGivesEachANewBufferOfTheSameLength()
	{
		TestGame.Run(() =>
		{
			BufferMesh pMesh = new BufferMesh();
			void* pBefore = pMesh.Buffer;
			*(int*)pMesh.Lock() = 1234;
			pMesh.Unlock();

			CMesh.RecreateObjects();

			Assert.NotEqual((long)pBefore, (long)pMesh.Buffer);
			Assert.Equal(48u, pMesh.Length);
			Assert.Equal(1234, *(int*)pMesh.Lock());
			pMesh.Release();
		});
	}

	static void OpenNewLevelMenu()
	{
		TestGame.Engine.GamePhase = CMainMenu.Instance;
		TestGame.ClickItem(Menu("c_pMainMenu"), "Run level editor");
		TestGame.ClickItem(Menu("c_pEditorMenu"), "New Level");
		TestGame.ClickItem(Menu("c_pNewMenu"), "Name");
		for (int n = 0; n < 9; n++)
			TestGame.Key(Keys.Back);
	}

	[Fact]
	public void TypedNameCreatesTheLevelAndOpensTheEditorOnIt()
	{
		TestGame.Run(() =>
		{
			OpenNewLevelMenu();
			TestGame.Type("Typed");
			// Create writes an empty file named as typed and opens the editor with it as
			// c_pEditLevel.
			TestGame.ClickItem(Menu("c_pNewMenu"), "Create");

			Assert.Same(CEditor.Instance, Phase);
			Assert.Equal(0, new FileInfo("levels/Typed").Length);
			Assert.Equal("Typed", TestGame.Field(CEditor.Instance, "c_pEditLevel"));
			TestGame.Engine.GamePhase = CMainMenu.Instance;
		});
	}

	[Fact]
	public void EmptyNameCreatesNoLevel()
	{
		TestGame.Run(() =>
		{
			int iLevels = Directory.GetFiles("levels").Length;
			OpenNewLevelMenu();
			// With no name typed, Create leaves the main menu as the phase and adds no file.
			TestGame.ClickItem(Menu("c_pNewMenu"), "Create");

			Assert.Same(CMainMenu.Instance, Phase);
			Assert.Equal(iLevels, Directory.GetFiles("levels").Length);
		});
	}

	[Fact]
	public void ChoosePlayStartsThePlayPhaseOnTheChosenLevel()
	{
		TestGame.Run(() =>
		{
			File.WriteAllBytes("levels/Empty", new byte[0]);
			TestGame.Engine.GamePhase = CMainMenu.Instance;
			CMenuFolderIndex pList = (CMenuFolderIndex)TestGame.Field(CMainMenu.Instance, "c_pList2");
			TestGame.ClickItem(Menu("c_pMainMenu"), "Play level");
			// The row is found from the file's index in c_pList2, the list that the play menu's
			// clicks act on here.
			TestGame.ClickItem(Menu("c_pPlayMenu"), "list", System.Array.IndexOf(pList.Files, "Empty"));
			TestGame.ClickItem(Menu("c_pPlayMenu"), "Play");

			Assert.Same(CPlayLevelPhase.Instance, Phase);
			Assert.Equal("Empty", TestGame.Field(CPlayLevelPhase.Instance, "c_pStartLevel"));
			Assert.True(TestGame.Engine.Frame());
			// Escape in the play phase returns the engine to the main menu.
			TestGame.Key(Keys.Escape);
			Assert.Same(CMainMenu.Instance, Phase);
		});
	}

	[Fact]
	public void LevelAddedBetweenTwoLoadsCanBeChosenAndEdited()
	{
		TestGame.Run(() =>
		{
			TestGame.Engine.GamePhase = CMainMenu.Instance;
			TestGame.ClickItem(Menu("c_pMainMenu"), "Run level editor");
			// Remembers item 4's top before a file is added. When the menu opens again with one
			// more file, the item is expected one c_fScale less in y.
			float fEditTop = Menu("c_pEditorMenu").GetItem(4).Bounds.Y;
			File.WriteAllBytes("levels/Added", new byte[0]);
			TestGame.Engine.GamePhase = CMainMenu.Instance;
			CMenuFolderIndex pList = (CMenuFolderIndex)TestGame.Field(CMainMenu.Instance, "c_pList1");
			TestGame.ClickItem(Menu("c_pMainMenu"), "Run level editor");

			// As the menu lays itself out, before the helpers below lay it out again
			Assert.Equal(fEditTop - (float)TestGame.Field(Menu("c_pEditorMenu"), "c_fScale"), Menu("c_pEditorMenu").GetItem(4).Bounds.Y, 4);
			TestGame.ClickItem(Menu("c_pEditorMenu"), "list", System.Array.IndexOf(pList.Files, "Added"));
			TestGame.ClickItem(Menu("c_pEditorMenu"), "Edit");
			Assert.Same(CEditor.Instance, Phase);
			Assert.Equal("Added", TestGame.Field(CEditor.Instance, "c_pEditLevel"));
			TestGame.Engine.GamePhase = CMainMenu.Instance;
		});
	}

	[Fact]
	public void LastLevelOfALongListCanBeScrolledToAndEdited()
	{
		TestGame.Run(() =>
		{
			for (int n = 0; n < 20; n++)
				File.WriteAllBytes("levels/Long" + n, new byte[0]);
			TestGame.Engine.GamePhase = CMainMenu.Instance;
			CMenu pMenu = Menu("c_pEditorMenu");
			CMenuFolderIndex pList = (CMenuFolderIndex)TestGame.Field(CMainMenu.Instance, "c_pList1");
			TestGame.ClickItem(Menu("c_pMainMenu"), "Run level editor");
			float fScale = (float)TestGame.Field(pMenu, "c_fScale");
			// Clicks once for each file at the list's right edge less half a scale and its Y less
			// one and a half scales, offset by the menu's c_fX and c_fY. These clicks scroll the
			// list to its end.
			for (int n = 0; n < pList.Files.Length; n++)
				TestGame.Click((float)TestGame.Field(pMenu, "c_fX") + pList.Bounds.Right - fScale / 2, (float)TestGame.Field(pMenu, "c_fY") + pList.Bounds.Y - fScale * 1.5f);
			string pLast = pList.Files[pList.Files.Length - 1];
			// After scrolling, the last file sits on the last listed row, MaxListed - 1.
			TestGame.ClickItem(pMenu, "list", pList.MaxListed - 1);
			TestGame.ClickItem(pMenu, "Edit");

			Assert.Same(CEditor.Instance, Phase);
			Assert.Equal(pLast, TestGame.Field(CEditor.Instance, "c_pEditLevel"));

			// Back with fewer levels than the list was scrolled past
			for (int n = 0; n < 20; n++)
				File.Delete("levels/Long" + n);
			TestGame.Engine.GamePhase = CMainMenu.Instance;
			TestGame.ClickItem(Menu("c_pMainMenu"), "Run level editor");
			// The menu still opens visible, although its scroll lies past the end of the shortened
			// list.
			Assert.True(pMenu.Visible);
		});
	}

	[Fact]
	public void EditStringInsertsAndDeletesAtTheCaretOfTheLiveValue()
	{
		TestGame.Run(() =>
		{
			CMenuTextbar pBar = new CMenuTextbar("T", "abc");
			CEditString pEdit = new CEditString(pBar);
			// Press holds a key for one frame, lets the edit handle it and releases it over
			// another frame, so the next press is seen as new. It returns what Update returned.
			System.Func<Keys, bool> Press = (eKey) =>
			{
				TestGame.Raise("OnKeyDown", new KeyEventArgs(eKey));
				TestGame.Frames(1);
				bool bGoesOn = pEdit.Update(0, null);
				TestGame.Raise("OnKeyUp", new KeyEventArgs(eKey));
				TestGame.Frames(1);
				return bGoesOn;
			};

			Press(Keys.Left);
			// Characters arrive through OnKeyPress and are inserted at the caret, which Left has
			// put before 'c'.
			TestGame.Raise("OnKeyPress", new KeyPressEventArgs('X'));
			TestGame.Raise("OnKeyPress", new KeyPressEventArgs('Y'));
			TestGame.Frames(1);
			pEdit.Update(0, null);
			Assert.Equal("abXYc", pBar.RealValue.ToString());
			Assert.Equal(4, pBar.Caret);
			// Back removes 'Y' before the caret (4 to 3), and Delete removes 'c' after it, leaving
			// "abX".
			Press(Keys.Back);
			Press(Keys.Delete);
			Assert.Equal("abX", pBar.Value);
			// The caret goes 3, 2, 1, 0 and stays at 0, so Back there deletes nothing and Right
			// moves it to 1.
			Press(Keys.Left);
			Press(Keys.Left);
			Press(Keys.Left);
			Press(Keys.Left);
			Press(Keys.Back);
			Press(Keys.Right);
			Assert.Equal(1, pBar.Caret);
			// Enter makes Update return false, ends the edit with the caret at -1 and keeps the
			// text.
			Assert.False(Press(Keys.Enter));
			Assert.Equal(-1, pBar.Caret);
			Assert.Equal("abX", pBar.Value);
		});
	}
}
