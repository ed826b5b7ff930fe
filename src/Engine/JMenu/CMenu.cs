using System;
using System.Collections.Generic;

using System.Drawing;

namespace ZENVOBEX.Engine.JMenu
{
    /// <summary>
    /// Generic Menu
    /// </summary>
    class CMenu : ZENVOBEX.Engine.Resource.CResource
    {

        #region MEMBERS

        //Options
        bool c_bNeedReval;
        bool c_bVisible;
        bool c_bStall;
        static ZENVOBEX.Engine.Resource.CTextwriter g_pTextwriter;
        string c_pTitle;

        int c_iFacecount;

        //Items
        System.Collections.ArrayList c_pItems;

        //Drag
        bool c_bIsDragged;
        float c_fDragX, c_fDragY;

        int c_iSV_Button;
        int c_iSV_DarkButton;
        int c_iSV_ScrollButton;
        int c_iSV_Seperator;

        //Dimensions
        float c_fX;
        float c_fY;
        float c_fWidth;
        float c_fHeight;
        float c_fScale;
        float c_fBorder;

        //Resources
        ZENVOBEX.Engine.Resource.CMesh c_pMesh;
        ZENVOBEX.Engine.Resource.CTexture c_pFrontTexture;
        ZENVOBEX.Engine.Resource.CTexture c_pBackTexture;
        ZENVOBEX.Engine.Resource.CTexture c_pFontTexture;

        #endregion


        #region FUNCTIONS

        #region MENU MANAGEMENT


        /// <summary>
        /// Remove All Items
        /// </summary>
        public void Clear()
        {
            c_pItems.Clear();
        }

        /// <summary>
        /// Lays out items top-down; y starts below the title bar and grows more negative, as
        /// heights are stored negative.
        /// </summary>
        public void Reval()
        {
            //Positions
            float y = -c_fScale - c_fBorder * 2;                //Height
            float x = c_fBorder * 2;                            //X
            float iw = c_fWidth - c_fBorder * 4;
            // sw is the inner width less the left margin; textbars start 35% along it so the title
            // fits on their left.
            float sw = iw - x;

            for (int i = 0; i < c_pItems.Count; i++)
            {
                CMenuItem item = (CMenuItem)c_pItems[i];

                switch (item.Type)
                {
                    //Button
                    case 0:
                        {
                            // Buttons and textbars step down one row plus a border; blank space
                            // steps down two borders and has no area.
                            item.Bounds = new RectangleF(x, y, c_fWidth - c_fBorder * 4, -c_fScale);
                            y -= (c_fScale + c_fBorder);
                            break;
                        }
                    //Blank Space
                    case 1:
                        {
                            item.Bounds = new System.Drawing.RectangleF(x, y, 0, 0);
                            y -= (c_fBorder * 2);
                        }
                        break;
                    //Textbar
                    case 2:
                        {
                            item.Bounds = new System.Drawing.RectangleF(x + sw * 0.35f, y, iw, -c_fScale);
                            y -= (c_fScale + c_fBorder);
                            break;
                        }
                    //List
                    case 3:
                        {
                            CMenuList list = (CMenuList)item;
                            // A list is as tall as the rows it shows (Count, capped by MaxListed),
                            // not the whole file list.
                            item.Bounds = new System.Drawing.RectangleF(x, y, iw, -c_fScale * list.Count);
                            y -= (c_fScale * list.Count) + c_fBorder;
                            break;
                        }
                }
            }

            c_bNeedReval = false;
        }

        /// <summary>
        /// Add An Item To The Menu
        /// </summary>
        /// <param name="NewItem">New Item</param>
        public void AddItem(CMenuItem NewItem)
        {
            // Layout is only redone when flagged, so adding items sets the flag rather than laying
            // out now.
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

            CMenuItem item = null;
                
            CMenuList list = null;
            CMenuReturnValue ret = null;

            list = null;

            // While dragging, the menu follows the mouse by the change since the last update;
            // button state 3 ends the drag.
            if (c_bIsDragged)
            {
                c_fX += X - c_fDragX;
                c_fY += Y - c_fDragY;

                c_fDragX = X;
                c_fDragY = Y;

                if (MouseClick == 3)
                {
                    c_bIsDragged = false;
                }
            }
            
            //Mouse Offset
            float MX = X - c_fX;
            // Offsets are relative to the top-left corner; y points up, so inside the menu MY is
            // between -height and 0.
            float MY = Y - c_fY;

            //In Page?
            if (MX < 0 || MX > c_fWidth || MY > 0 || MY < -c_fHeight)
            {
                return null;
            }

            //Grab
            else if(MouseClick == 1 && !c_bIsDragged && MY > -c_fScale)
            {
            	c_bIsDragged = true;
            	c_fDragX = X;
            	c_fDragY = Y;
                return new CMenuReturnValue(null, null);
            }

            //Done
            if (!c_bVisible)
            {
                return null;
            }

            // Only state 3 (used here for release) triggers items; every other state returns
            // nothing.
            if (MouseClick != 3)
            {
                return null;
            }

            // The top-right square of title-bar height is the close box.
            if(MX > c_fWidth - c_fScale && MY > -c_fScale)
            {
                c_bVisible = false;
                return new CMenuReturnValue(c_pTitle, "ClosedMenu", null);
            }

            //Check Every Item
            for (int i = 0; i < c_pItems.Count; i++)
            {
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

                            // The button's stored return value object is reused and mutated, so
                            // every click returns the same instance.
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
                                        list.Scroll--;
                                    }

                                    //Is Down?
                                    if (MY < item.Bounds.Top - c_fScale)
                                    {
                                        //Down
                                        if (MY > item.Bounds.Top - c_fScale * 2)
                                        {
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
                                ret.Item = item;

                                return ret;
                            }
                            
                            break;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// GET / SET Visible (disptaly)
        /// </summary>
        public bool Visible
        {
            set
            {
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
