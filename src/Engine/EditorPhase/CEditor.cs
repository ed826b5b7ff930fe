/*
 * Runs the level editor as a single shared game phase. Load creates a resource group, then the
 * outline and object managers that use it, then sets up rendering and the interface, and loads a
 * level only if a name was given through EditLevel. A level file holds the outline, object and
 * mesh managers' data in that order, followed by the camera's X, Y and Z. SaveLevel writes exactly
 * what LoadLevel reads. Unload releases the resource group.
 */
using System.IO;
using System.Windows.Forms;

using ZENVOBEX.Engine.JMenu;
using ZENVOBEX.Engine.Mesh;
using ZENVOBEX.Engine.Resource;
using ZENVOBEX.Engine.MouseManager;
using ZENVOBEX.Engine.KeyManager;
using ZENVOBEX.Engine.Objects;

namespace ZENVOBEX.Engine.EditorPhase
{
	partial class CEditor:CGamePhase
	{
		#region Singleton
		/// <summary>
		/// Created on the first read of Instance and reused after that, so editor state persists
		/// between visits to this phase.
		/// </summary>
		static CEditor g_pInstance;
		public static CEditor Instance
		{
			get
			{
				if(g_pInstance != null)
					return g_pInstance;
				g_pInstance = new CEditor();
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

        // the editors modes:
        // 0 - editmesh/property mode
        // 1 - outline editmesh mode
        int c_iEditMode;

        int c_iFlagMode;    // to do with the all new menus!
        //	0	not all new
        //	1	creating obj name new
        //  2   creating prop new
        //  3   editing prop

		float c_fCamX,c_fCamY,c_fCamZ, c_fOldMX,c_fOldMY;
		static float c_fScrollSpeed = 1.6F;

        string c_pEditLevel;
        /// <summary>
        /// Set-only. It must be assigned before Load, because Load skips loading when the name is
        /// null or empty.
        /// </summary>
        public string EditLevel
        {
            set { c_pEditLevel = value; }
        }

		CMenuManager c_pMenus;
		CMenu c_pTopMenu;
		CMenu c_pOutlineEdit;
        CMenu c_pObjectEdit;
		CMenu c_pCreateObject;
        CMenu c_pProperties;
        CMenu c_pPropEdit;

        CEditString c_pEditString;
        CMenuList c_pNewObjectChoice;
        CMenuList c_pNewPropChoice;
        CMenuButton c_pSaveButton;
    

        // the object/mesh Manager
        CObjectManager c_pObjectManager;
        CObject c_pEditObject;
        // "The main managers!"
        CMeshManager c_pMeshManager;
        CPlacedMesh c_pEditMesh;

        /// <summary>
        /// Only the mesh manager is fetched here; the resource group and the outline and object
        /// managers are built in Load.
        /// </summary>
        private CEditor()
        {
            c_pMeshManager = CMeshManager.Instance;
        }

        // Some utility functions:
		private void LoadLevel()
		{
            FileStream pFS=null;
            BinaryReader pBR=null;
            pFS= new FileStream("levels/"+c_pEditLevel, FileMode.Open);
            // A zero-length file is a new level, like the one the main menu creates. Meshes are
            // cleared and the camera starts at (0, 0, 40).
            if (pFS.Length == 0)
            {
                pFS.Close();
                c_pMeshManager.Clear();
                c_fCamX = 0F; c_fCamY = 0F; c_fCamZ = 40F;
            }
            else
            {

                pBR = new BinaryReader(pFS);
                // This read order must match SaveLevel's write order, or every later read lands on
                // the wrong bytes.
                c_pOutlineManager.ReadFromFile(pBR);
                c_pObjectManager.ReadFromFile(pBR);
                c_pMeshManager.ReadFromFile(pBR);
                c_fCamX = pBR.ReadSingle();
                c_fCamY = pBR.ReadSingle();
                c_fCamZ = pBR.ReadSingle();
                // Closing the reader also closes the file stream.
                pBR.Close();
            }
		}

		private void SaveLevel()
		{
            FileStream pFS=null;
            BinaryWriter pBW=null;
            // FileMode.Create replaces any existing file of this name.
            pFS = new FileStream("levels/" + c_pEditLevel, FileMode.Create);
            pBW = new BinaryWriter(pFS);

            c_pOutlineManager.WriteToFile(pBW);
            c_pObjectManager.WriteToFile(pBW);
            c_pMeshManager.WriteToFile(pBW);
            pBW.Write(c_fCamX);
            pBW.Write(c_fCamY);
            pBW.Write(c_fCamZ);
            pBW.Flush();
            pBW.Close();
		}

        #region Key Delegates

        CPoint c_pDrawPoint;

        COutline c_pEditOutline;
        COutlineObject c_pEditOutlineObject;
		
        CMouseManager c_pMouseManager;
        CCursor c_pCursor;

        COutlineManager c_pOutlineManager;

		#endregion
		
		/// <summary>
		/// The managers take the resource group, so it must exist first, and LoadLevel runs last
		/// because it fills those managers.
		/// </summary>
		public override void Load()
		{
			// Create the resource group
			c_pResourceGroup = new CResourceGroup(CResourceGroup.Instance);

            // make the outlineManager
            c_pOutlineManager = new COutlineManager(ResourceGroup, 1000, 250);

            // create the ObjectManager
            c_pObjectManager = new CObjectManager(ResourceGroup);
           
			// Setup our 3d environment
			SetupRenderingmode();

			// Setup the interface
			SetupInterface();

            if (null != c_pEditLevel && 0 < c_pEditLevel.Length)
            {
                // load the level
                LoadLevel();
            }
		}

		public override void Restore()
		{
		}

		public override void Unload()
        {
            // The edit string is dropped so a new Load does not resume old typing.
            c_pResourceGroup.Release();
            c_pEditString = null;
        }
    }
}
