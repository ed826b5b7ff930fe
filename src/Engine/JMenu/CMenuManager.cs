/*
 * Stacks menus in the order they were added, with later menus on top. Render draws from first to
 * last, so later menus paint over earlier ones. Update offers input from last to first, so the
 * topmost menu that consumes it wins. A visible menu with Stall set blocks input to every menu
 * below it and makes Render draw those menus dark.
 */
namespace ZENVOBEX.Engine.JMenu
{
    class CMenuManager
    {

        #region MEMBERS

        System.Collections.ArrayList c_pMenus;

        #endregion


        #region __HEAVEN

        public CMenuManager()
        {
            c_pMenus = new System.Collections.ArrayList();
        }

        #endregion


        #region FUNCTIONS

        public void AddMenu(CMenu Input)
        {
        	// The order of adding is the stacking order; the last added is topmost.
        	c_pMenus.Add(Input);
        }

        /// <summary>
        /// Hides every held menu and then shows Input, which does not have to be in the list.
        /// </summary>
        public void MakeOnly(CMenu Input)
        {
            //For Every Menu
            for (int In = 0; In < c_pMenus.Count; In++)
            {
                ((CMenu)c_pMenus[In]).Visible = false;
            }

            Input.Visible = true;
        }

        /// <summary>
        /// Whether any visible menu covers a screen position.
        /// </summary>
        public bool Contains(float X, float Y)
        {
            for (int i = 0; i < c_pMenus.Count; i++)
            {
                if (((CMenu)c_pMenus[i]).Contains(X, Y))
                {
                    return true;
                }
            }
            return false;
        }

        public void Render()
        {
            int i;
            CMenu menu = null;
            int pos = 0;

            //Find Lowest Stall
            for (i = c_pMenus.Count - 1; i >= 0; i--)
            {
                menu = (CMenu)c_pMenus[i];
                if (menu.Visible && menu.Stall)
                {
                    pos = i;
                    break;
                }
            }

            //For Every Menu
            for (i = 0; i < c_pMenus.Count; i++)
            {
                //Render It
                ((CMenu)c_pMenus[i]).Render(i >= pos);
            }
        }

        /// <summary>
        ///     Handle Input
        /// </summary>
        /// <param name="MouseClick">Buttons Pressed/Held/Released</param>
        /// <returns>Return Value</returns>
        public CMenuReturnValue Update(int MouseClick, float X, float Y)
        {
            int i;
            CMenu menu = null;
            CMenuReturnValue ret = null;
            menu = null;
            ret = null;

            // From top to bottom, so an upper menu gets the click first.
            for (i = c_pMenus.Count - 1; i >= 0; i--)
            {
                //Update It
                menu = (CMenu)c_pMenus[i];
                if (menu.Visible)
                {
                    ret = menu.Update(MouseClick, X, Y);
                    // Stops at the first visible menu that stalls or consumes the event. A
                    // stalling menu returns its result even when null, so menus below get nothing.
                    if (menu.Stall || ret != null)
                    {
                        return ret;
                    }
                }
            }

            return null;
        }



        #endregion

    }


}
