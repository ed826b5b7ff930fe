/*
 * A movable window menu: a title bar with a close box over a column of items, drawn with Direct3D
 * and driven by mouse input. AddItem marks the layout stale, and Render calls Reval first, which
 * stacks the items downward from the title bar and stores each one's Bounds. Update then hit-tests
 * against those same Bounds, so a layout change takes effect at the next Render. Positions are
 * kept relative to the menu's top-left corner, with y growing upward, so every item lies at a
 * negative y. Update returns a CMenuReturnValue when a click is consumed, and the manager uses
 * that to decide which menu gets the input.
 */
using System;
using System.Collections.Generic;

using System.Drawing;

using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.JVertexFormats;

namespace ZENVOBEX.Engine.JMenu
{
    /// <summary>
    /// Generic Menu
    /// </summary>
    class CMenu : ZENVOBEX.Engine.CResource
    {

        #region MEMBERS

        //Options
        bool c_bNeedReval;
        /// <summary>
        /// Starts false, so a new menu is neither drawn nor updated until Visible is set or the
        /// manager's MakeOnly shows it.
        /// </summary>
        bool c_bVisible;
        /// <summary>
        /// Not read here; CMenuManager uses it to block input to menus below this one and to draw
        /// those menus dark.
        /// </summary>
        bool c_bStall;
        /// <summary>
        /// One text writer shared by every menu, built by the first menu constructed, with that
        /// menu's resource group.
        /// </summary>
        static ZENVOBEX.Engine.Resource.CTextwriter g_pTextwriter;
        string c_pTitle;

        /// <summary>
        /// Eight triangles, which is four squares of two triangles each; the vertex buffer is sized
        /// for 8 * 3 vertices.
        /// </summary>
        int c_iFacecount;

        //Items
        System.Collections.ArrayList c_pItems;

        //Drag
        bool c_bIsDragged;
        /// <summary>
        /// Mouse position at the previous drag step; each Update moves the menu by the mouse's
        /// change since then.
        /// </summary>
        float c_fDragX, c_fDragY;

        /// <summary>
        /// Start vertices of the mesh's four coloured squares, passed to DrawSquare to choose a
        /// colour.
        /// </summary>
        int c_iSV_Button;
        int c_iSV_DarkButton;
        int c_iSV_ScrollButton;
        int c_iSV_Seperator;

        //Dimensions
        float c_fX;
        /// <summary>
        /// Top edge of the menu, not the bottom edge that was passed in.
        /// </summary>
        float c_fY;
        float c_fWidth;
        float c_fHeight;
        /// <summary>
        /// Height of the title bar and of each row; it also sets the close box's size.
        /// </summary>
        float c_fScale;
        /// <summary>
        /// Spacing unit used for margins and gaps, one seventh of Scale.
        /// </summary>
        float c_fBorder;

        //Resources
        ZENVOBEX.Engine.Resource.CMesh c_pMesh;
        ZENVOBEX.Engine.Resource.CTexture c_pFrontTexture;
        ZENVOBEX.Engine.Resource.CTexture c_pBackTexture;
        ZENVOBEX.Engine.Resource.CTexture c_pFontTexture;

        #endregion


        #region CONSTRUCTORS

        /// <summary>
        /// A hidden menu in the rectangle with the left-bottom corner (X, Y); Scale is the height
        /// of its title bar and rows.
        /// </summary>
        public unsafe CMenu(ZENVOBEX.Engine.CResourceGroup Parent, string Title, float X, float Y, float Width, float Height, float Scale) : base(Parent)
        {
            c_pTitle = Title;
            c_fX = X;
            // Stored as the top edge. For example, Y 2 and Height 6 give a top of 8, and
            // everything else is laid out downward from there.
            c_fY = Y + Height;
            c_fWidth = Width;
            c_fHeight = Height;
            c_fScale = Scale;
            // For example, Scale 1.4 gives a border of 0.2.
            c_fBorder = Scale / 7.0f;
            c_pItems = new System.Collections.ArrayList();
            // Forces the first Render to lay out the items.
            c_bNeedReval = true;

            // getTexture hands back an already loaded texture with the same source file, so all
            // menus share these three textures.
            c_pFrontTexture = ZENVOBEX.Engine.Resource.CTexture.getTexture("textures/menufront.png", Parent);
            c_pBackTexture = ZENVOBEX.Engine.Resource.CTexture.getTexture("textures/menuback.png", Parent);
            c_pFontTexture = ZENVOBEX.Engine.Resource.CTexture.getTexture("textures/font.png", Parent);
            // Only the first menu creates the shared writer; later menus reuse it.
            if (g_pTextwriter == null)
            {
                g_pTextwriter = new ZENVOBEX.Engine.Resource.CTextwriter(Parent, 4000);
            }

            //Unit squares below the origin, scaled and moved into place when drawn
            c_iSV_Button = 0;
            // Each square takes six vertices, so the squares start at 0, 6, 12 and 18, in the
            // order they are written below.
            c_iSV_DarkButton = 6;
            c_iSV_ScrollButton = 12;
            c_iSV_Seperator = 18;
            c_iFacecount = 8;
            // Write-only buffer in the managed pool, filled once here and then only drawn from.
            c_pMesh = new ZENVOBEX.Engine.Resource.CMesh(Parent, (uint)c_iFacecount * 3 * PositionColorTexture.Size, D3D9.D3DUSAGE_WRITEONLY, PositionColorTexture.Format, D3D9.D3DPOOL_MANAGED);
            PositionColorTexture* pVertex = (PositionColorTexture*)c_pMesh.Lock();
            // Each Quad call returns the pointer where the next square is written, so these calls
            // must stay in the order the start indices assume.
            pVertex = PositionColorTexture.Quad(pVertex, 0, -1, 1, 1, 0, PositionColorTexture.Colour(255, 255, 255, 230), 0, 0, 1, 1);
            pVertex = PositionColorTexture.Quad(pVertex, 0, -1, 1, 1, 0, PositionColorTexture.Colour(90, 90, 90, 230), 0, 0, 1, 1);
            pVertex = PositionColorTexture.Quad(pVertex, 0, -1, 1, 1, 0, PositionColorTexture.Colour(140, 170, 255, 255), 0, 0, 1, 1);
            PositionColorTexture.Quad(pVertex, 0, -1, 1, 1, 0, PositionColorTexture.Colour(40, 40, 40, 255), 0, 0, 1, 1);
            // Unlocks the buffer; it must happen before any Draw uses it.
            c_pMesh.Unlock();
        }

        #endregion


        #region FUNCTIONS

        #region RENDERING

        /// <summary>
        /// Draws one of the mesh's squares over a rectangle given from its top-left corner, in
        /// menu coordinates.
        /// </summary>
        void DrawSquare(ZENVOBEX.Engine.Resource.CTexture Texture, int StartVertex, float X, float Y, float Width, float Height)
        {
            // Moves the unit square to the menu position plus (X, Y) and scales it by (Width,
            // Height). The square spans y from -1 to 0, so a positive Height extends downward from
            // Y and a negative Height extends upward.
            CDirect3d.Instance.SetWorld(c_fX + X, c_fY + Y, 0, Width, Height, 0);
            Texture.Set(0);
            c_pMesh.SetBuffer(PositionColorTexture.Size);
            // Two triangles starting at StartVertex, which is exactly one square.
            c_pMesh.Draw(D3D9.D3DPT_TRIANGLELIST, (uint)StartVertex, 2);
        }

        /// <summary>
        /// Draws a visible menu: back, title bar with its title and close box, and its items. A
        /// menu that is not Light (it lies below a stalling menu) is drawn dark.
        /// </summary>
        public void Render(bool Light)
        {
            // A hidden menu draws nothing; its layout also stays stale until it is shown.
            if (!c_bVisible)
            {
                return;
            }
            // Reval must run before the loop below, because the loop reads each item's Bounds.
            if (c_bNeedReval)
            {
                Reval();
            }

            // The light and dark squares differ only in vertex colour, so the same textures can be
            // drawn lit or dimmed.
            int Square = Light ? c_iSV_Button : c_iSV_DarkButton;
            // Width of one character at this scale; it is used to measure textbar values.
            float Glyph = ZENVOBEX.Engine.Resource.CTextwriter.GlyphWidth(c_fScale);

            //Back, Title Bar And Close Box
            DrawSquare(c_pBackTexture, Square, 0, 0, c_fWidth, c_fHeight);
            DrawSquare(c_pFrontTexture, Square, 0, 0, c_fWidth, c_fScale);
            // Close box in the title bar's right corner, one Scale square; Update treats clicks
            // there as closing the menu.
            DrawSquare(c_pFrontTexture, c_iSV_ScrollButton, c_fWidth - c_fScale, 0, c_fScale, c_fScale);
            // The title is given the bar's width minus the close box and a border on each side.
            g_pTextwriter.RenderText(c_pTitle, c_fX + c_fBorder, c_fY, c_fWidth - c_fScale - c_fBorder * 2, 0, c_fScale);

            for (int i = 0; i < c_pItems.Count; i++)
            {
                CMenuItem item = (CMenuItem)c_pItems[i];
                RectangleF b = item.Bounds;

                switch (item.Type)
                {
                    //Button
                    case 0:
                        // Reval stores negative heights, so -b.Height is positive and the square
                        // runs down from b.Y, the item's top edge.
                        DrawSquare(c_pFrontTexture, Square, b.X, b.Y, b.Width, -b.Height);
                        g_pTextwriter.RenderText(((CMenuButton)item).Title, c_fX + b.X, c_fY + b.Y, b.Width, 0, c_fScale, true);
                        break;

                    //Blank Space
                    case 1:
                        // A thin line, a quarter border high, half a border below the blank item's
                        // position.
                        DrawSquare(c_pFrontTexture, c_iSV_Seperator, b.X, b.Y - c_fBorder * 0.5f, c_fWidth - c_fBorder * 4, c_fBorder * 0.25f);
                        break;

                    //Textbar: title on the left, the value's box to the right edge
                    case 2:
                        {
                            CMenuTextbar bar = (CMenuTextbar)item;
                            // The value box runs from b.X to two borders short of the right edge,
                            // matching the width Reval gave the item.
                            float BoxWidth = c_fWidth - c_fBorder * 2 - b.X;
                            float TextWidth = bar.Value.Length * Glyph;
                            // Scrolls long text left so its end plus one glyph of room fits in the
                            // box. Example: glyph 0.5, 20 characters (width 10) and a box of 6.12
                            // give an offset of 4.38; short text gives 0.
                            float Offset = System.Math.Max(0, TextWidth - BoxWidth + Glyph);
                            g_pTextwriter.RenderText(bar.Title, c_fX + c_fBorder * 2, c_fY + b.Y, b.X - c_fBorder * 2, 0, c_fScale);
                            DrawSquare(c_pFrontTexture, Square, b.X, b.Y, BoxWidth, -b.Height);
                            g_pTextwriter.RenderText(bar.Value, c_fX + b.X, c_fY + b.Y, BoxWidth, Offset, c_fScale);
                            if (bar.Caret >= 0)
                            {
                                // The caret goes at the character position minus the same offset,
                                // so it stays on the shifted text.
                                DrawSquare(c_pFrontTexture, c_iSV_Seperator, b.X + bar.Caret * Glyph - Offset, b.Y, c_fBorder * 0.3f, c_fScale);
                            }
                            break;
                        }

                    //List: its visible rows from Scroll, the chosen one marked, and the scroll buttons
                    case 3:
                        {
                            CMenuList list = (CMenuList)item;
                            for (int row = 0; row < list.Count; row++)
                            {
                                // Choice is an index into Files, so the marked row is the one at
                                // Choice minus Scroll.
                                if (list.Scroll + row == list.Choice)
                                {
                                    DrawSquare(c_pFrontTexture, c_iSV_ScrollButton, b.X, b.Y - row * c_fScale, b.Width - c_fScale - c_fBorder, c_fScale);
                                }
                                // Scroll + row stays in range while Scroll goes through its
                                // clamping setter: with 12 files and 10 shown, Scroll is at most 2
                                // and row is at most 9.
                                g_pTextwriter.RenderText(list.Files[list.Scroll + row], c_fX + b.X, c_fY + b.Y - row * c_fScale, b.Width - c_fScale - c_fBorder, 0, c_fScale);
                            }
                            // Up and down buttons at the right end of the first two rows, the same
                            // places Update tests for scrolling.
                            DrawSquare(c_pFrontTexture, c_iSV_ScrollButton, b.Right - c_fScale, b.Y, c_fScale, c_fScale);
                            DrawSquare(c_pFrontTexture, c_iSV_ScrollButton, b.Right - c_fScale, b.Y - c_fScale, c_fScale, c_fScale);
                            break;
                        }
                }
            }
        }

        #endregion

        #region MENU MANAGEMENT


        /// <summary>
        /// Remove All Items
        /// </summary>
        public void Clear()
        {
            // Leaves the layout flag unchanged; items added afterwards set it again.
            c_pItems.Clear();
        }

        /// <summary>
        /// Lays out items top to bottom, one rule per Type code, and stores each one's Bounds with
        /// Y as the top edge and a negative height.
        /// </summary>
        public void Reval()
        {
            //Positions
            float y = -c_fScale - c_fBorder * 2;                //Height
            float x = c_fBorder * 2;                            //X
            // Inner width between two-border margins on each side; buttons and lists use it as
            // their width.
            float iw = c_fWidth - c_fBorder * 4;
            // Width measured from the left margin, used only to split a textbar between its title
            // and its box.
            float sw = iw - x;

            // Items are placed in the order they were added; y is lowered past each one.
            for (int i = 0; i < c_pItems.Count; i++)
            {
                CMenuItem item = (CMenuItem)c_pItems[i];

                switch (item.Type)
                {
                    //Button
                    case 0:
                        {
                            // Bounds.Top is y and Bounds.Bottom is y - Scale, which is the range
                            // Update's hit test uses.
                            item.Bounds = new RectangleF(x, y, c_fWidth - c_fBorder * 4, -c_fScale);
                            y -= (c_fScale + c_fBorder);
                            break;
                        }
                    //Blank Space
                    case 1:
                        {
                            // Zero size, so Update's strict Left/Right test never matches a blank
                            // item.
                            item.Bounds = new System.Drawing.RectangleF(x, y, 0, 0);
                            y -= (c_fBorder * 2);
                        }
                        break;
                    //Textbar
                    case 2:
                        {
                            // The title gets 35% of sw and the box the rest. Example: width 10,
                            // scale 1.4 (border 0.2) give x 0.4, iw 9.2 and sw 8.8, so the box
                            // starts at 3.48, is 6.12 wide and ends at 9.6.
                            item.Bounds = new System.Drawing.RectangleF(x + sw * 0.35f, y, iw - sw * 0.35f, -c_fScale);
                            y -= (c_fScale + c_fBorder);
                            break;
                        }
                    //List
                    case 3:
                        {
                            CMenuList list = (CMenuList)item;
                            // One Scale-high row for each shown entry, with Count capped at
                            // MaxListed.
                            item.Bounds = new System.Drawing.RectangleF(x, y, iw, -c_fScale * list.Count);
                            y -= (c_fScale * list.Count) + c_fBorder;
                            break;
                        }
                }
            }

            // Cleared only after every item has Bounds.
            c_bNeedReval = false;
        }

        /// <summary>
        /// Add An Item To The Menu
        /// </summary>
        /// <param name="NewItem">New Item</param>
        public void AddItem(CMenuItem NewItem)
        {
            // Layout is deferred to the next Render rather than done per add.
            c_bNeedReval = true;
            c_pItems.Add(NewItem);
        }
        /// <summary>
        /// Get An Item From The Menu
        /// </summary>
        /// <param name="Index">Index Of Item</param>
        /// <returns>Menu Item</returns>
        public CMenuItem GetItem(int Index)
        {
            // ArrayList throws for an index outside 0..Count-1; the cast throws if the stored
            // object is not a CMenuItem.
            Object o = c_pItems[Index];
            return (CMenuItem)o;
        }

        /// <summary>
        ///     Updates The Menu And Returns Any Event
        /// </summary>
        /// <param name="MouseClick">MouseClick</param>
        /// <returns>Return Value</returns>
        public CMenuReturnValue Update(int MouseClick, float X, float Y)
        {

            // Handles one mouse event. It returns null when the event misses this menu or is
            // ignored, and otherwise returns a value describing the grab, the close, or the item
            // hit.
            CMenuItem item = null;
                
            CMenuList list = null;
            CMenuReturnValue ret = null;

            list = null;

            // Dragging runs first, so the menu moves with the mouse before the position is tested
            // below.
            if (c_bIsDragged)
            {
                c_fX += X - c_fDragX;
                c_fY += Y - c_fDragY;

                c_fDragX = X;
                c_fDragY = Y;

                // Code 3 ends a drag; the same event then goes on to the checks below.
                if (MouseClick == 3)
                {
                    c_bIsDragged = false;
                }
            }
            
            //Mouse Offset
            float MX = X - c_fX;
            // Inside the menu, MX runs 0..Width and MY runs from -Height to 0, because c_fY is the
            // top edge.
            float MY = Y - c_fY;

            //In Page?
            if (MX < 0 || MX > c_fWidth || MY > 0 || MY < -c_fHeight)
            {
                // A miss returns null, which lets the manager try the menus below unless this one
                // stalls.
                return null;
            }

            //Grab
            else if(MouseClick == 1 && !c_bIsDragged && MY > -c_fScale)
            {
            	// Code 1 in the title bar starts a drag, including over the close box.
            	c_bIsDragged = true;
            	c_fDragX = X;
            	c_fDragY = Y;
                // A non-null but empty value, so the manager treats the grab as consumed.
                return new CMenuReturnValue(null, null);
            }

            //Done
            if (!c_bVisible)
            {
                // Checked after the drag logic, so the lines above run even for a hidden menu.
                return null;
            }

            // Only code 3 activates the close box or items; any other code inside the menu is
            // ignored.
            if (MouseClick != 3)
            {
                return null;
            }

            // Same square as the close box drawn in Render.
            if(MX > c_fWidth - c_fScale && MY > -c_fScale)
            {
                c_bVisible = false;
                // The event carries the menu title and the name "ClosedMenu".
                return new CMenuReturnValue(c_pTitle, "ClosedMenu", null);
            }

            //Check Every Item
            for (int i = 0; i < c_pItems.Count; i++)
            {
                // Tested in list order; the first item hit returns, so overlapping items go to the
                // earlier one.
                item = (CMenuItem)c_pItems[i];

                //Any Possible Hit?
                if (MX > item.Bounds.Left && MX < item.Bounds.Right && MY > item.Bounds.Bottom && MY < item.Bounds.Top)
                {

                    //Switch Type
                    switch (item.Type)
                    {
                            //Button
                        case 0:

                            //Has Active
		                    if(MouseClick != 3)
		                    {
			                    break;
		                    }

                            // A button's stored return value object is filled with this menu's
                            // title and the button itself, then handed out.
                            ret = ((CMenuButton)item).ReturnValue;
                            ret.Menu = c_pTitle; ret.Item = item;

                            return ret;

                            //Textbar
                        case 2:

                            //Return
                            if (MouseClick == 3)
                            {
                                //The Return Value
                                ret = new CMenuReturnValue(c_pTitle, null, null);
                                // A textbar hit returns a value with no name whose Item is the
                                // textbar.
                                ret.Item = item;

                                return ret;
                            }

                            break;

                            //List
                        case 3:

                            //Get The List
                            list = (CMenuList)item;

                            //Left Click?
                            if (MouseClick == 3)
                            {

                                //On Scrollbar?
                                if (MX > item.Bounds.Right - c_fScale - c_fBorder)
                                {

                                    //Up
                                    if (MY > item.Bounds.Top - c_fScale)
                                    {
                                        // The row-1 button. Scroll's setter clamps it, so pressing
                                        // up at 0 stays at 0.
                                        list.Scroll--;
                                    }

                                    //Is Down?
                                    if (MY < item.Bounds.Top - c_fScale)
                                    {
                                        //Down
                                        if (MY > item.Bounds.Top - c_fScale * 2)
                                        {
                                            // The row-2 button. Clicks lower down the scroll strip
                                            // change nothing but still return the list.
                                            list.Scroll++;
                                        }
                                    }
                                }

                                //Otherwise, A Selection
                                else
                                {
                                    
                                    //Get The Index
                                    int Index = (int)System.Math.Floor((MY - item.Bounds.Top) / -c_fScale);

                                    //Make It Choice
                                    list.Choice = Index + list.Scroll;
                                }
                            }

                            //Return
                            if (MouseClick == 3)
                            {
                                //The Return Value
                                ret = new CMenuReturnValue(c_pTitle, null, null);
                                // Scroll clicks and row picks both return the list. A pick sets
                                // Choice to floor((MY - Top) / -Scale) + Scroll. Example: scale 1,
                                // top -1.3 and MY -2.8 give floor(1.5) = 1, so with Scroll 4
                                // Choice becomes 5.
                                ret.Item = item;

                                return ret;
                            }
                            
                            break;
                    }
                }
            }

            // Reached when the click is inside the menu but hits no item and no close box.
            return null;
        }

        /// <summary>
        /// Whether a visible menu covers a screen position.
        /// </summary>
        public bool Contains(float X, float Y)
        {
            // Same rectangle as Update's page test, edges included, but false whenever the menu is
            // hidden.
            return c_bVisible && X >= c_fX && X <= c_fX + c_fWidth && Y <= c_fY && Y >= c_fY - c_fHeight;
        }

        /// <summary>
        /// GET / SET Visible (disptaly)
        /// </summary>
        public bool Visible
        {
            set
            {
                // Hiding keeps the items and position; a later show draws them where they were.
                c_bVisible = value;
            }

            get
            {
                return c_bVisible;
            }
        }

        /// <summary>
        /// GET / SET Stalls
        /// </summary>
        public bool Stall
        {
            set
            {
                // Only the manager reads this.
                c_bStall = value;
            }

            get
            {
                return c_bStall;
            }
        }

        #endregion

        #endregion
    }


}
