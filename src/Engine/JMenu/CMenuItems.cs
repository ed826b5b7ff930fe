/*
 * Defines the menu items that CMenu lays out, draws and hit-tests. Each item reports a Type code
 * that CMenu switches on: 0 for a button, 2 for a textbar, 3 for a list, and 1 for the blank
 * space, which a generic item can carry. Every item's Bounds is written by CMenu.Reval and read by
 * Render and Update, with Y as the top edge and a negative height. Lists keep a file-name array, a
 * scroll position and a chosen index. The folder variant fills that array with the names of the
 * files in a directory.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Drawing;
using System.Text;

namespace ZENVOBEX.Engine.JMenu
{

	//////////
	/// "CMenuItem" ///
	//////////
	/// Enumeration of Menu Items ///
	///////////
	abstract class CMenuItem
	{
		#region FIELDS

        /// <summary>
        /// Written by CMenu.Reval. Height is negative, so Top is the upper edge and Bottom = Top +
        /// Height is the lower edge.
        /// </summary>
        private RectangleF c_pBounds;

        #endregion

		#region PROPERTIES

        /// <summary>
        /// CMenu's switches use this code; an item with any other code is laid out, drawn and
        /// hit-tested as nothing.
        /// </summary>
        public abstract sbyte Type { get; }

        /// <summary>
        /// Width and Height Of Item
        /// </summary>
        public RectangleF Bounds
        {
            get
            {
                return c_pBounds;
            }

            set
            {
                c_pBounds = value;
            }
        }
        #endregion
    }


    /// <summary>
    /// Base Class For Type Items
    /// </summary>
    class CMenuItemGeneric : CMenuItem
    {

        private sbyte c_iType;


        #region CONSTRUCTORS

        /// <summary>
        /// The type code is taken as given; CMenu acts only on codes 0 to 3, and uses 1 for blank
        /// space.
        /// </summary>
        public CMenuItemGeneric(sbyte Type)
        {
            c_iType = Type;
        }

        #endregion


        #region FUNCTIONS

        public override sbyte Type
        {
            get
            {
                return c_iType;
            }
        }
        #endregion

    }

	//////////
	/// "CMenuButton" ///
	//////////
	///
	///////////
	class CMenuButton : CMenuItem
	{
		#region FIELDS

		private String c_pTitle;

		//////////
		/// "c_vReturnValue" ///
		//////////
		/// Return Value
		///////////
		private CMenuReturnValue c_vReturnValue;

        #endregion

		#region CONSTRUCTORS

		//////////
		/// "CMenuButton(" String " " CReturnValue ")" ///
		//////////
		public CMenuButton(string Title, CMenuReturnValue Value)
		{
		    c_pTitle = Title;
		    c_vReturnValue = Value;
		}

        #endregion
		#region PROPERTIES

		//////////
		/// "[string]Title" ///
		//////////
		public string Title
		{
			get
			{
			    return c_pTitle;
			}

			set
			{
			    c_pTitle = value;
			}
        }

		//////////
		/// "[CReturnValue]ReturnValue" ///
		//////////
		public CMenuReturnValue ReturnValue
		{
			// With no stored value, each call makes a new empty value. CMenu.Update then sets Menu
			// and Item on whichever object this returns.
			get {

			    if(c_vReturnValue != null) 
		        {
		        	return c_vReturnValue;
		        }
		        else
		        {
		            return new CMenuReturnValue(null, null);
		        }
		    }
        }

        public override sbyte Type
        {
            get
            {
                sbyte t = 0;
                return t;
            }
        }
        #endregion
    }
    /// <summary>
    ///  Textbar
    /// </summary>
    class CMenuTextbar : CMenuItem
    {
        #region MEMBERS

        string c_pTitle;
        StringBuilder c_pValue;
        /// <summary>
        /// -1 means no caret is drawn; Render draws one at Caret glyph widths into the value.
        /// </summary>
        int c_iCaret = -1;


        #endregion


        #region __HEAVEN

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Title">Name</param>
        /// <param name="DefValue">Default Value</param>
        public CMenuTextbar(string Title, string DefValue)
        {
            //Set The Fields
            c_pTitle = Title;
            // The builder is created once; RealValue exposes it, so edits made through it show in
            // Value and Render.
            c_pValue = new StringBuilder(DefValue);

        }

        #endregion


        #region PROPERTIES

        public string Title
        {
            get
            {
                return c_pTitle;
            }
        }

        /// <summary>
        /// The live builder itself, for in-place editing of the value.
        /// </summary>
        public StringBuilder RealValue
        {
            get
            {
                return c_pValue;
            }
        }

        public string Value
        {
            get
            {
                return c_pValue.ToString();
            }
        }

        /// <summary>
        /// The caret's place while the value is typed into, -1 otherwise.
        /// </summary>
        public int Caret
        {
            get
            {
                return c_iCaret;
            }

            set
            {
                c_iCaret = value;
            }
        }

        public override sbyte Type
        {
            get
            {
                sbyte t = 2;
                return t;
            }
        }

        #endregion

    }

    /// <summary>
    /// Selector
    /// </summary>
    class CMenuList : CMenuItem
    {

        #region MEMBERS

        /// <summary>
        /// Entry names shown as rows; ChoiceName indexes it by the selected index.
        /// </summary>
        protected string [] c_pFiles;

        /// <summary>
        /// Row limit; Count and the Scroll clamp use it, and so does Reval for the list's height.
        /// </summary>
        protected int c_iMaxListed;
        protected int c_iSelected;
        protected int c_iScroll;

        #endregion


        #region __HEAVEN

        /// <summary>
        /// Constructor
        /// </summary>
        public CMenuList(string[] File_List, int MaxListed)
        {
            // Keeps the caller's array itself, while the Files setter stores a clone.
            c_iMaxListed = MaxListed;
            c_pFiles = File_List;

            c_iScroll = 0;
            c_iSelected = 0;
        }

        public CMenuList(int MaxListed)
        {
            c_iMaxListed = MaxListed;
            // A one-entry placeholder, so Count is 1 and ChoiceName has something to return.
            c_pFiles = new string[1]; c_pFiles[0] = "No Items!";

            c_iScroll = 0;
            c_iSelected = 0;
        }

        #endregion


        #region PROPERTIES

        public string[] Files
        {
            get
            {
                return c_pFiles;
            }
            // Resets scroll and choice before replacing the array, since old indices may not fit
            // the new list.
            set
            {
                c_iScroll = 0;
                c_iSelected = 0;
                c_pFiles = (string[])value.Clone();
            }
        }

        public string ChoiceName
        {
            get
            {
                return c_pFiles[c_iSelected];
            }
        }

        public int Choice
        {
            get
            {
                return c_iSelected;
            }

            set
            {
                c_iSelected = (int)value;
            }
        }

        public int Scroll
        {

            get
            {
                return c_iScroll;
            }

            set
            {
                // Clamps to 0..Length-MaxListed, so the last rows show the last files. Example: 12
                // files, 10 shown gives a max scroll of 2.
                c_iScroll = (int)value < c_pFiles.Length - c_iMaxListed ? (int)value : c_pFiles.Length - c_iMaxListed;
                // The lower clamp covers lists shorter than MaxListed: 3 files with 10 shown give
                // an upper bound of -7, which becomes 0.
                c_iScroll = 0 > c_iScroll ? 0 : c_iScroll;
            }

        }

        public int Count
        {
            get
            {
                // Rows actually shown, the smaller of MaxListed and the number of files; 3 files
                // with 10 allowed gives 3.
                return c_iMaxListed < c_pFiles.Length ? c_iMaxListed : c_pFiles.Length;
            }
        }

        public int MaxListed
        {
            get
            {
                return c_iMaxListed;
            }
        }

        public override sbyte Type
        {
            get
            {
                sbyte t = 3;
                return t;
            }
        }

        #endregion

    }

    /// <summary>
    /// Menu List Of A Folder
    /// </summary>
    class CMenuFolderIndex : CMenuList
    {

        #region MEMBERS

        string c_pPath;

        #endregion


        #region __HEAVEN

        /// <summary>
        /// Constructor
        /// </summary>
        public CMenuFolderIndex(string Path, int MaxListed) : base(MaxListed)
        {
            c_pPath = Path;

            // Replaces the base constructor's placeholder with the folder's file names.
            RefreshFiles();
        }

        #endregion


        #region FUNCTIONS

        /// <summary>
        /// Refresh All Files Showing
        /// </summary>
        public void RefreshFiles()
        {

            System.IO.DirectoryInfo di = null;
            System.IO.FileInfo [] fi = null;
            System.Collections.IEnumerator ie = null;

            di = new System.IO.DirectoryInfo(c_pPath);
            // GetFiles lists the files directly in the folder, without subfolders; this throws if
            // the path does not exist.
            fi = di.GetFiles();
            c_pFiles = new string[fi.Length];
            // Scroll and selection are reset, as the Files setter does, since old indices may not
            // fit the new list.
            c_iScroll = 0;
            c_iSelected = 0;

            //Get File Infos
            ie = fi.GetEnumerator();

            //Tokenize File Names
            for (int i = 0; i < fi.Length; i++)
            {
                // Name holds the file name without its directory.
                c_pFiles[i] = fi[i].Name;
            }
        }

        #endregion

    }


}
