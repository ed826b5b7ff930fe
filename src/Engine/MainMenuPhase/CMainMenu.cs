/*
 * Runs the main menu phase. The constructor builds four menus (main, choose a level to edit,
 * choose a level to play, and new level) and registers them in one menu manager. Each frame, Run
 * passes the mouse to the menus and sends a clicked textbar to a CEditString for typing. It then
 * acts on the returned name: showing a submenu, ending on Exit, or handing a level name to the
 * editor or play phase. Finally it draws the menus and the cursor.
 */
using System.IO;

using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.EditorPhase;
using ZENVOBEX.Engine.PlayLevel;
using ZENVOBEX.Engine.JMenu;
using ZENVOBEX.Engine.MouseManager;
using ZENVOBEX.Engine.KeyManager;
using ZENVOBEX.Engine.Resource;

namespace ZENVOBEX.Engine.MainMenuPhase
{
	class CMainMenu:CGamePhase
	{
		#region Singleton
		/// <summary>
		/// Built once on first access, so the menus keep their state across each Load and Unload.
		/// </summary>
		static CMainMenu g_pInstance;
		public static CMainMenu Instance
		{
			get
			{
				if(g_pInstance != null)
					return g_pInstance;
				g_pInstance = new CMainMenu();
				return g_pInstance;
			}
		}
		#endregion

		CResourceGroup c_pResourceGroup;
		public CResourceGroup ResourceGroup
		{
			get
			{
				return c_pResourceGroup;
			}
		}

		private CMainMenu()
		{
			c_pResourceGroup = new CResourceGroup(CResourceGroup.Instance);
			c_pMainMenu = new CMenu(c_pResourceGroup,"Shards v0.3.06",-.3F, -.3F, .6F, .6F,.07F);
			c_pMainMenu.AddItem(new CMenuButton( "Play level",new CMenuReturnValue("Play")));
			c_pMainMenu.AddItem(new CMenuButton( "Run level editor",new CMenuReturnValue("Edit")));
            c_pMainMenu.AddItem(new CMenuItemGeneric(1));
            c_pMainMenu.AddItem(new CMenuButton("Exit",new CMenuReturnValue( "Exit")));
			c_pMainMenu.Visible = true;

			c_pEditorMenu = new CMenu(c_pResourceGroup,"Select level to edit",-.5F, -.8F, 1F,1.6F,.07F);
            c_pEditorMenu.AddItem(new CMenuButton( "New Level", new CMenuReturnValue("New")));
			c_pEditorMenu.AddItem(new CMenuItemGeneric(1));
			// Both lists index the same "levels" folder that CreateLevel writes into and that
			// CEditor reads from.
			c_pList1 = new CMenuFolderIndex("levels",18);
			c_pEditorMenu.AddItem(c_pList1);
			c_pEditorMenu.AddItem(new CMenuItemGeneric(1));
			c_pEditorMenu.AddItem(new CMenuButton("Edit",new CMenuReturnValue( "ChooseEdit")));
			c_pEditorMenu.Stall = true;

			c_pPlayMenu = new CMenu(c_pResourceGroup,"Select level to play",-.5F, -.8F, 1F,1.6F,.07F);
			c_pPlayMenu.AddItem(new CMenuItemGeneric(1));
			c_pList2 = new CMenuFolderIndex("levels",18);
			c_pPlayMenu.AddItem(c_pList2);
			c_pPlayMenu.AddItem(new CMenuItemGeneric(1));
            c_pPlayMenu.AddItem(new CMenuButton("Play", new CMenuReturnValue("ChoosePlay")));
			c_pPlayMenu.Stall = true;

			c_pNewMenu = new CMenu(c_pResourceGroup,"New level",-.5F, -.15F, 1F,.3F, .07F);
			c_pNewLevelTextbar = new CMenuTextbar("Name","New Level");
			c_pNewMenu.AddItem(c_pNewLevelTextbar);
			c_pNewMenu.AddItem(new CMenuItemGeneric(1));
			c_pNewMenu.AddItem(new CMenuButton("Create",new CMenuReturnValue("CreateLevel")));
			c_pNewMenu.Stall = true;

			// All four menus are registered here, and Load then leaves only the main one shown.
			c_pMenus = new CMenuManager();
			c_pMenus.AddMenu(c_pMainMenu);
			c_pMenus.AddMenu(c_pEditorMenu);
			c_pMenus.AddMenu(c_pPlayMenu);
			c_pMenus.AddMenu(c_pNewMenu);
		}
		CMenuManager c_pMenus;
		CMenu c_pMainMenu;
		CMenu c_pEditorMenu;
		CMenu c_pPlayMenu;
        CMenu c_pNewMenu;

		CMenuFolderIndex c_pList1;
		CMenuFolderIndex c_pList2;
		CMenuTextbar c_pNewLevelTextbar;

		CEditString c_pEditString;
		CMouseManager c_pMouseManager;
		CCursor c_pCursor;

		/// <summary>
		/// The mouse over the menus' screen space, the cursor, and the level lists read again and
		/// their menus laid out for them.
		/// </summary>
		public override void Load()
		{
			c_pMouseManager = CEngine.Instance.MouseManager;
			c_pMouseManager.Speed = 1.0F / 300.0F;
			// The mouse is bounded to x from -4/3 to 4/3 and y from -1 to 1.
			c_pMouseManager.LeftBound = -4.0F / 3.0F;
			c_pMouseManager.RightBound = 4.0F / 3.0F;
			c_pMouseManager.TopBound = 1.0F;
			c_pMouseManager.BottomBound = -1.0F;
			c_pCursor = new CCursor(c_pResourceGroup);
			// The file lists are read again on every Load so newly created levels appear. Reval
			// follows because the list lengths may have changed.
			c_pList1.RefreshFiles();
			c_pList2.RefreshFiles();
			c_pEditorMenu.Reval();
			c_pPlayMenu.Reval();
			c_pMenus.MakeOnly(c_pMainMenu);
		}

		public override CPhaseReturnData Run(float fTimeDiff)
		{
			// The button's edges are read once a frame.
			int iClick = c_pMouseManager.LeftButton;
			// The click is read once and passed to both the menus and the edit string, so they see
			// the same value.
			CMenuReturnValue pReturn = c_pMenus.Update(iClick, c_pMouseManager.MouseX, c_pMouseManager.MouseY);

			// Enter or a click elsewhere ends the typing.
			if(c_pEditString != null && !c_pEditString.Update(iClick, pReturn))
				c_pEditString = null;

			// A textbar click starts typing only when no typing is in progress, so a click on the
			// textbar being edited does not restart it.
			if(pReturn != null && pReturn.Item is CMenuTextbar && c_pEditString == null)
				c_pEditString = new CEditString((CMenuTextbar)pReturn.Item);
			else if(pReturn != null && pReturn.Name != null)
			{
				switch(pReturn.Name)
				{
					case "Play":
						c_pPlayMenu.Visible = true;
						break;
					case "Edit":
						c_pEditorMenu.Visible = true;
						break;
					case "New":
						c_pNewMenu.Visible = true;
						break;
					case "Exit":
						return null;
					case "CreateLevel":
						// An empty name is ignored. Otherwise an empty file is created, which the
						// editor's LoadLevel treats as a new level.
						if(c_pNewLevelTextbar.Value.Length == 0)
							break;
						File.Create("levels/" + c_pNewLevelTextbar.Value).Close();
						CEditor.Instance.EditLevel = c_pNewLevelTextbar.Value;
						return new CPhaseReturnData(CEditor.Instance);
					case "ChooseEdit":
						// A choice at or past the file count selects nothing. For example, with an
						// empty folder, Files.Length is 0, so Choice 0 is ignored.
						if(c_pList1.Choice >= c_pList1.Files.Length)
							break;
						CEditor.Instance.EditLevel = c_pList1.ChoiceName;
						return new CPhaseReturnData(CEditor.Instance);
					case "ChoosePlay":
						if(c_pList2.Choice >= c_pList2.Files.Length)
							break;
						CPlayLevelPhase.Instance.StartLevel = c_pList2.ChoiceName;
						return new CPhaseReturnData(CPlayLevelPhase.Instance);
				}
			}

			// The menus are drawn first and the cursor after them, so the cursor appears on top.
			CDirect3d.Instance.BeginFrame(0x00203048);
			CDirect3d.Instance.SetScreenView();
			c_pMenus.Render();
			c_pCursor.Render(c_pMouseManager.MouseX, c_pMouseManager.MouseY);
			CDirect3d.Instance.EndFrame();
			// Returning this phase keeps the menu running, null ends the program, and any other
			// phase becomes the next one run.
			return new CPhaseReturnData(this);
		}

		public override void Restore()
		{
		}
		public override void Unload()
        {
			// Ending the typing clears the textbar's caret to -1 before the editor is dropped.
			if(c_pEditString != null)
				c_pEditString.End();
			c_pEditString = null;
			// The cursor is disposed here and created again in the next Load.
			c_pCursor.Dispose();
        }

    }
}
