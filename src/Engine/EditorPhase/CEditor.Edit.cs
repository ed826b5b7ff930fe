/*
 * Runs the level editor's frame, with the left-button state, a cursor position on the level plane
 * and several mode fields shared among its methods. Run first gives the click to the menus; a
 * returned textbar starts typing, "Leave" goes to the main menu and other names go to MenuAction.
 * Clicks off the menus go to Press and Drag, which the code drives with 1 as a press, 2 as held
 * and 3 as a release. c_iEditMode picks objects and props (0) or outlines (1), and c_iFlagMode
 * arms a placement (1 object, 2 prop) or marks typing (3). The level is drawn in the level view,
 * and the menus and cursor in the screen view.
 */
using System.Windows.Forms;

using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.JMenu;
using ZENVOBEX.Engine.KeyManager;
using ZENVOBEX.Engine.MainMenuPhase;
using ZENVOBEX.Engine.Math;
using ZENVOBEX.Engine.Mesh;
using ZENVOBEX.Engine.Objects;
using ZENVOBEX.Engine.Resource;

namespace ZENVOBEX.Engine.EditorPhase
{
	/// <summary>
	/// The editor's frame: menus, then edits at the cursor on the level plane, then drawing.
	/// </summary>
	partial class CEditor
	{
		// Whether the left button went down on the level, not on a menu
		bool c_bDragging;

		/// <summary>
		/// The view of the level plane from the camera, which looks down the Z axis from c_fCamZ
		/// in front of it.
		/// </summary>
		private void SetupRenderingmode()
		{
			CDirect3d.Instance.SetLevelView(c_fCamX, c_fCamY, c_fCamZ);
		}

		/// <summary>
		/// The cursor's place on the level plane.
		/// </summary>
		public float LevelX
		{
			// MouseX spans -4/3 to 4/3, and ViewScale is tan(pi/8), about 0.414, so with c_fCamZ
			// 10 and MouseX 1 the point is 4.14 right of the camera.
			get { return c_fCamX + c_pMouseManager.MouseX * c_fCamZ * CDirect3d.ViewScale; }
		}

		public float LevelY
		{
			get { return c_fCamY + c_pMouseManager.MouseY * c_fCamZ * CDirect3d.ViewScale; }
		}

		/// <summary>
		/// The edit fields are cleared before SetEditMode(1) because it reads them through
		/// FinishOutline and ShowProperties; the editor starts in outline mode.
		/// </summary>
		private void SetupInterface()
		{
			c_pMouseManager = CEngine.Instance.MouseManager;
			c_pCursor = new CCursor(c_pResourceGroup);

			c_pTopMenu = new CMenu(c_pResourceGroup, "Level editor", -1.32F, .55F, .56F, .4F, .06F);
			c_pTopMenu.AddItem(new CMenuButton("Objects and props", new CMenuReturnValue("ModeObjects")));
			c_pTopMenu.AddItem(new CMenuButton("Outlines", new CMenuReturnValue("ModeOutlines")));
			c_pTopMenu.AddItem(new CMenuItemGeneric(1));
			c_pSaveButton = new CMenuButton("Save", new CMenuReturnValue("Save"));
			c_pTopMenu.AddItem(c_pSaveButton);
			c_pTopMenu.AddItem(new CMenuButton("Leave", new CMenuReturnValue("Leave")));
			c_pTopMenu.Visible = true;

			c_pOutlineEdit = new CMenu(c_pResourceGroup, "Outlines", -1.32F, -.1F, .56F, .55F, .06F);
			c_pOutlineEdit.AddItem(new CMenuButton("Finish outline", new CMenuReturnValue("FinishOutline")));
			c_pOutlineEdit.AddItem(new CMenuButton("Remove point", new CMenuReturnValue("RemovePoint")));
			c_pOutlineEdit.AddItem(new CMenuButton("Remove outline", new CMenuReturnValue("RemoveOutline")));
			c_pOutlineEdit.AddItem(new CMenuButton("Ground", new CMenuReturnValue("Ground")));
			c_pOutlineEdit.AddItem(new CMenuButton("Deadly", new CMenuReturnValue("Deadly")));
			c_pOutlineEdit.AddItem(new CMenuButton("Deselect", new CMenuReturnValue("Deselect")));

			c_pObjectEdit = new CMenu(c_pResourceGroup, "Objects", -1.32F, .2F, .56F, .3F, .06F);
			c_pObjectEdit.AddItem(new CMenuButton("New object", new CMenuReturnValue("NewObject")));
			c_pObjectEdit.AddItem(new CMenuButton("Duplicate", new CMenuReturnValue("DuplicateObject")));
			c_pObjectEdit.AddItem(new CMenuButton("Remove", new CMenuReturnValue("RemoveObject")));

			c_pPropEdit = new CMenu(c_pResourceGroup, "Props", -1.32F, -.45F, .56F, .6F, .06F);
			// Press reads ChoiceName from this list when c_iFlagMode is 2; the object list below
			// serves c_iFlagMode 1.
			c_pNewPropChoice = new CMenuList(c_pMeshManager.NameList, 4);
			c_pPropEdit.AddItem(c_pNewPropChoice);
			c_pPropEdit.AddItem(new CMenuButton("Place", new CMenuReturnValue("PlaceProp")));
			c_pPropEdit.AddItem(new CMenuButton("Duplicate", new CMenuReturnValue("DuplicateProp")));
			c_pPropEdit.AddItem(new CMenuButton("Remove", new CMenuReturnValue("RemoveProp")));

			c_pProperties = new CMenu(c_pResourceGroup, "Properties", .76F, .3F, .56F, .35F, .06F);

			c_pCreateObject = new CMenu(c_pResourceGroup, "New object", -.3F, -.25F, .6F, .45F, .06F);
			c_pNewObjectChoice = new CMenuList(c_pObjectManager.NameList, 4);
			c_pCreateObject.AddItem(c_pNewObjectChoice);
			c_pCreateObject.AddItem(new CMenuItemGeneric(1));
			c_pCreateObject.AddItem(new CMenuButton("Create", new CMenuReturnValue("CreateObject")));
			c_pCreateObject.Stall = true;

			c_pMenus = new CMenuManager();
			c_pMenus.AddMenu(c_pTopMenu);
			c_pMenus.AddMenu(c_pOutlineEdit);
			c_pMenus.AddMenu(c_pObjectEdit);
			c_pMenus.AddMenu(c_pPropEdit);
			c_pMenus.AddMenu(c_pProperties);
			c_pMenus.AddMenu(c_pCreateObject);

			c_pEditString = null;
			c_pEditObject = null;
			c_pEditMesh = null;
			c_pDrawPoint = null;
			c_pEditOutline = null;
			c_pEditOutlineObject = null;
			c_iFlagMode = 0;
			c_bDragging = false;
			SetEditMode(1);
		}

		/// <summary>
		/// 0 edits objects and props, 1 outlines; each mode shows its own menus.
		/// </summary>
		private void SetEditMode(int iMode)
		{
			// An outline being drawn is closed or dropped before the mode changes.
			FinishOutline();
			c_iEditMode = iMode;
			c_pOutlineEdit.Visible = iMode == 1;
			c_pObjectEdit.Visible = iMode == 0;
			c_pPropEdit.Visible = iMode == 0;
			c_pCreateObject.Visible = false;
			c_iFlagMode = 0;
			c_pEditObject = null;
			// With no object chosen, ShowProperties hides the properties menu and ends any typing.
			c_pEditMesh = null;
			ShowProperties();
		}

		public override CPhaseReturnData Run(float fTimeDiff)
		{
			CKeyManager pKeys = CKeyManager.Instance;
			// Taken before the menus run, so Press and the drag delta both use this frame's cursor
			// position.
			float fX = LevelX, fY = LevelY;

			// Menus first: a click a menu takes is not an edit.
			int iClick = c_pMouseManager.LeftButton;
			CMenuReturnValue pReturn = c_pMenus.Update(iClick, c_pMouseManager.MouseX, c_pMouseManager.MouseY);
			// When the edit string's Update returns false, typing ends and the typed values are
			// written back.
			if (c_pEditString != null && !c_pEditString.Update(iClick, pReturn))
				EndTyping();
			if (pReturn != null && pReturn.Item is CMenuTextbar && c_pEditString == null)
			{
				c_pEditString = new CEditString((CMenuTextbar)pReturn.Item);
				// Mode 3 keeps KeyEdits from running, so typed letters neither scroll the camera
				// nor turn a prop.
				c_iFlagMode = 3;
			}
			else if (pReturn != null && "Leave" == pReturn.Name)
				return new CPhaseReturnData(CMainMenu.Instance);
			else if (pReturn != null && pReturn.Name != null)
				MenuAction(pReturn.Name);

			if (pReturn == null && !c_pMenus.Contains(c_pMouseManager.MouseX, c_pMouseManager.MouseY))
			{
				// A click within one frame comes as a release alone.
				if (iClick == 1 || (iClick == 3 && !c_bDragging))
				{
					Press(fX, fY);
					c_bDragging = true;
				}
			}
			// The delta covers only this frame's movement, because the old position is stored
			// every frame.
			if (iClick == 2 && c_bDragging)
				Drag(fX - c_fOldMX, fY - c_fOldMY);
			if (iClick == 3 && c_bDragging)
			{
				c_bDragging = false;
				// A point of an existing outline was moved, so the outlines are realised again.
				if (c_iEditMode == 1 && c_pDrawPoint == null && c_pEditOutlineObject is CPoint)
					c_pOutlineManager.Realise();
			}
			// Stored every frame, not only while dragging, so the first delta starts from the
			// press position.
			c_fOldMX = fX;
			c_fOldMY = fY;

			if (c_iFlagMode != 3)
				KeyEdits(pKeys, fTimeDiff);

			CDirect3d.Instance.BeginFrame(0x00182028);
			SetupRenderingmode();
			c_pMeshManager.Render();
			// The value passed grows with the camera distance, proportional to c_fCamZ.
			c_pOutlineManager.Render(c_fCamZ * .006F);
			c_pObjectManager.Render();
			// The screen view keeps menus and the cursor fixed whatever the camera does.
			CDirect3d.Instance.SetScreenView();
			c_pMenus.Render();
			c_pCursor.Render(c_pMouseManager.MouseX, c_pMouseManager.MouseY);
			CDirect3d.Instance.EndFrame();
			return new CPhaseReturnData(this);
		}

		/// <summary>
		/// The camera: arrows or the cursor at the screen's edge scroll, Page Up and Page Down
		/// zoom. A chosen prop: R turns it and Z moves it back, with Shift the other way. Enter
		/// finishes the outline being drawn.
		/// </summary>
		private void KeyEdits(CKeyManager pKeys, float fTimeDiff)
		{
			// Scroll scales with c_fCamZ, so the screen moves at the same apparent speed at every
			// zoom; e.g. c_fCamZ 20 over 0.05 s gives c_fScrollSpeed times 0.25.
			float fScroll = c_fScrollSpeed * c_fCamZ * .25F * fTimeDiff;
			if (pKeys.GetKey(System.Windows.Forms.Keys.Left).Down || c_pMouseManager.MouseX <= c_pMouseManager.LeftBound)
				c_fCamX -= fScroll;
			if (pKeys.GetKey(System.Windows.Forms.Keys.Right).Down || c_pMouseManager.MouseX >= c_pMouseManager.RightBound)
				c_fCamX += fScroll;
			if (pKeys.GetKey(System.Windows.Forms.Keys.Down).Down || c_pMouseManager.MouseY <= c_pMouseManager.BottomBound)
				c_fCamY -= fScroll;
			if (pKeys.GetKey(System.Windows.Forms.Keys.Up).Down || c_pMouseManager.MouseY >= c_pMouseManager.TopBound)
				c_fCamY += fScroll;
			if (pKeys.GetKey(System.Windows.Forms.Keys.PageUp).Down)
				c_fCamZ = System.Math.Max(2F, c_fCamZ - c_fScrollSpeed * c_fCamZ * .5F * fTimeDiff);
			if (pKeys.GetKey(System.Windows.Forms.Keys.PageDown).Down)
				c_fCamZ += c_fScrollSpeed * c_fCamZ * .5F * fTimeDiff;

			float fSign = pKeys.GetKey(System.Windows.Forms.Keys.ShiftKey).Down ? -1F : 1F;
			// GoingDown acts once per key press; each press turns by pi/12, that is 15 degrees,
			// backward with Shift.
			if (c_pEditMesh != null && pKeys.GetKey(System.Windows.Forms.Keys.R).GoingDown)
				c_pEditMesh.R += fSign * (float)System.Math.PI / 12F;
			if (c_pEditMesh != null && pKeys.GetKey(System.Windows.Forms.Keys.Z).GoingDown)
				c_pEditMesh.Z += fSign;
			if (pKeys.GetKey(System.Windows.Forms.Keys.Enter).GoingDown)
				FinishOutline();
		}

		/// <summary>
		/// The left button goes down on the level at (fX, fY).
		/// </summary>
		private void Press(float fX, float fY)
		{
			if (c_iEditMode == 1)
			{
				// Drawing: each press adds a point, in the outline's own coordinates.
				if (c_pDrawPoint != null)
				{
					// The outline was made at the first press with point (0, 0), so later points
					// are stored relative to its X and Y.
					c_pDrawPoint = new CPoint(fX - c_pEditOutline.X, fY - c_pEditOutline.Y);
					c_pEditOutline.AddPoint(c_pDrawPoint);
					return;
				}
				c_pOutlineManager.DeselectAll();
				// The pick tolerance grows with zoom: c_fCamZ 50 gives 1 unit.
				c_pEditOutlineObject = c_pOutlineManager.SelectAtPoint(fX, fY, c_fCamZ * .02F);
				c_pEditOutline = c_pOutlineManager.Selected;
				// Nothing was hit, so a new outline starts here with its first point.
				if (c_pEditOutlineObject == null)
				{
					c_pDrawPoint = new CPoint(0F, 0F);
					c_pEditOutline = new COutline(fX, fY, c_pDrawPoint);
					c_pEditOutline.IsSelected = true;
					c_pOutlineManager.AddOutline(c_pEditOutline);
				}
				return;
			}

			// The press ends typing before the Up edge would, so the typed values go back into
			// the object that was chosen.
			if (c_pEditString != null)
				EndTyping();
			c_pEditObject = null;
			c_pEditMesh = null;
			// An armed placement puts the chosen object or prop at the press; otherwise an object
			// is picked first, and a prop only when no object is hit and the prop lies within 2
			// units.
			if (c_iFlagMode == 1)
			{
				c_pEditObject = c_pObjectManager.GetNewObject(c_pNewObjectChoice.ChoiceName);
				c_pEditObject.Place(fX, fY);
			}
			else if (c_iFlagMode == 2)
			{
				c_pEditMesh = c_pMeshManager.PlaceNewMesh(c_pNewPropChoice.ChoiceName);
				c_pEditMesh.Place(fX, fY);
			}
			else
			{
				c_pEditObject = c_pObjectManager.GetByLocation(fX, fY);
				CPlacedMesh pMesh = c_pMeshManager.GetByLocation(fX, fY);
				if (c_pEditObject == null && pMesh != null && Vector3.GetDistance(pMesh.X, pMesh.Y, fX, fY) < 2F)
					c_pEditMesh = pMesh;
			}
			// Clearing the flag makes a menu choice place just one item.
			c_iFlagMode = 0;
			ShowProperties();
		}

		/// <summary>
		/// The cursor moved by (fDX, fDY) on the level while the button is held.
		/// </summary>
		private void Drag(float fDX, float fDY)
		{
			// Whatever SelectAtPoint returned, a point or a whole outline, moves with the cursor;
			// nothing moves while drawing.
			if (c_iEditMode == 1 && c_pDrawPoint == null && c_pEditOutlineObject != null)
			{
				c_pEditOutlineObject.X += fDX;
				c_pEditOutlineObject.Y += fDY;
			}
			if (c_iEditMode == 0 && c_pEditObject != null)
				c_pEditObject.Place(c_pEditObject.X + fDX, c_pEditObject.Y + fDY);
			if (c_iEditMode == 0 && c_pEditMesh != null)
				c_pEditMesh.Place(c_pEditMesh.X + fDX, c_pEditMesh.Y + fDY);
		}

		private void MenuAction(string pName)
		{
			switch (pName)
			{
				case "ModeObjects":
					SetEditMode(0);
					break;
				case "ModeOutlines":
					SetEditMode(1);
					break;
				// The drawing is finished and outlines realised before saving, so the saved level
				// holds them.
				case "Save":
					FinishOutline();
					c_pOutlineManager.Realise();
					SaveLevel();
					break;
				case "FinishOutline":
					FinishOutline();
					break;
				case "RemovePoint":
					// A point is removed only when one was picked, not while drawing.
					if (c_pDrawPoint == null && c_pEditOutline != null && c_pEditOutlineObject is CPoint)
					{
						c_pEditOutline.RemovePoint((CPoint)c_pEditOutlineObject);
						c_pEditOutline.NeedUpdate = true;
						c_pOutlineManager.Realise();
						c_pEditOutlineObject = null;
					}
					break;
				case "RemoveOutline":
					if (c_pEditOutline != null)
						c_pOutlineManager.RemoveOutline(c_pEditOutline);
					c_pEditOutline = null;
					c_pEditOutlineObject = null;
					c_pDrawPoint = null;
					break;
				case "Ground":
				case "Deadly":
					if (c_pEditOutline != null)
						c_pEditOutline.Flag = (byte)(pName == "Deadly" ? 2 : 0);
					break;
				case "Deselect":
					FinishOutline();
					c_pOutlineManager.DeselectAll();
					c_pEditOutline = null;
					c_pEditOutlineObject = null;
					break;
				case "NewObject":
					c_pCreateObject.Visible = true;
					break;
				case "CreateObject":
					c_pCreateObject.Visible = false;
					// The next press on the level places the object chosen in the list.
					c_iFlagMode = 1;
					break;
				case "DuplicateObject":
					if (c_pEditObject != null)
					{
						c_pEditObject = c_pEditObject.Duplicate();
						// Offset by 2 units so the copy does not cover the original.
						c_pEditObject.Place(c_pEditObject.X + 2F, c_pEditObject.Y);
						c_pObjectManager.AddObject(c_pEditObject);
						ShowProperties();
					}
					break;
				case "RemoveObject":
					if (c_pEditObject != null)
						c_pObjectManager.RemoveObject(c_pEditObject);
					c_pEditObject = null;
					ShowProperties();
					break;
				case "PlaceProp":
					c_iFlagMode = 2;
					break;
				case "DuplicateProp":
					if (c_pEditMesh != null)
					{
						c_pEditMesh = c_pMeshManager.Duplicate(c_pEditMesh);
						c_pEditMesh.X += 2F;
					}
					break;
				case "RemoveProp":
					if (c_pEditMesh != null)
						c_pMeshManager.Remove(c_pEditMesh);
					c_pEditMesh = null;
					break;
			}
		}

		/// <summary>
		/// Ends the outline being drawn: centred and realised, or dropped with fewer than three
		/// points.
		/// </summary>
		private void FinishOutline()
		{
			if (c_pDrawPoint == null)
				return;
			c_pDrawPoint = null;
			// Fewer than three points enclose nothing, so e.g. a two-point outline is removed.
			if (c_pEditOutline.Count < 3)
			{
				c_pOutlineManager.RemoveOutline(c_pEditOutline);
				c_pEditOutline = null;
				return;
			}
			c_pEditOutline.Center();
			c_pEditOutline.Realise();
		}

		/// <summary>
		/// The chosen object's properties, or none.
		/// </summary>
		private void ShowProperties()
		{
			// Typing ends before the menu is refilled, so values go into the object that was being
			// edited.
			if (c_pEditString != null)
				EndTyping();
			if (c_pEditObject != null)
				c_pEditObject.getMenu(c_pProperties);
			c_pProperties.Visible = c_pEditObject != null;
		}

		/// <summary>
		/// Typed properties go back into the chosen object.
		/// </summary>
		private void EndTyping()
		{
			c_pEditString.End();
			c_pEditString = null;
			// Values go back only if typing was underway and an object is chosen; the flag then
			// returns to 0.
			if (c_iFlagMode == 3 && c_pEditObject != null)
				c_pEditObject.setMenu(c_pProperties);
			c_iFlagMode = 0;
		}
	}
}
