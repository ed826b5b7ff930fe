using System.Windows.Forms;
using System.IO;

using ZENVOBEX.Engine.Resource;

using ZENVOBEX.Engine.Mesh;
using ZENVOBEX.Engine.Rendering;
using ZENVOBEX.Engine.Objects;

using ZENVOBEX.Engine.Math;

using ZENVOBEX.Engine.Sound;


using Keys = System.Windows.Forms.Keys;

namespace ZENVOBEX.Engine.PlayLevel
{
	class CPlayLevelPhase : CGamePhase
	{
		private static CPlayLevelPhase g_pInstance;

		private bool					c_bIsJumping;

		private int 					c_iBallFade;
		private float 					c_fBallFade;

		private CPlayerSphere 				c_pSphere;
		private CGameCamera 				c_pGameCamera;

		//*************************************************************************
		//Resources
		private CResourceGroup 				c_pResourceGroup;

		private CWorldManager 				c_pWorldManager;
		private CMesh 					c_pMesh;

		private CLevelRenderer 				c_pRenderer;

		private CObjectManager 				c_pObjectManager;
		private CMeshManager 				c_pMeshManager;

		private CMusic 					c_pSJump;
		private CMusic 					c_pBounce;
		private CMusic 					c_pDie;
		private CMusic 					c_pLive;

		private string 					c_pStartLevel;

		private CSky 						c_pSky;
		private CGravitySource 				c_pGravitySource;
		private CBall 						c_pBall;
		
		private CPlayLevelPhase()
		{
			c_pMeshManager = CMeshManager.Instance;

		}

		
		private void LoadLevel()
		{
			BinaryReader file = null;
			CObjectStartPoint pStart = null;
			FileStream stream = null;


			// The level name is taken relative to a levels folder; an empty file loads nothing and
			// keeps the old state.
			stream = new FileStream("levels/" + c_pStartLevel, FileMode.Open);
			if (stream.Length == 0)
			{
				stream.Close();
				return;
			}
			file = new BinaryReader(stream);

			// The world, objects and meshes are read in this order from one stream, so the order
			// must match the save.
			c_pWorldManager = new CWorldManager(file);
			c_pObjectManager.ReadFromFile(file);
			c_pMeshManager.ReadFromFile(file);
			
			c_pWorldManager.SetForces(c_pObjectManager.GetForces());
			c_pWorldManager.SetSaves(c_pObjectManager.GetSaves());
			
			c_pSphere = new CPlayerSphere();
			// The player sphere takes dynamic object slot 0.
			c_pWorldManager.SetDynamicObject(0, c_pSphere);

			// The ball starts at the origin with no speed or spin unless a Start Point object
			// overrides this.
			Vector3 location = new Vector3(0,0,0);
			
			c_pSphere.ForceLocation(location); 
			c_pSphere.ForceSpeed(0f, 0f);
			c_pSphere.ForceSpin(0f);
			

			// Only the object named exactly "Start Point" sets the start place, speed and spin.
			pStart = (CObjectStartPoint)c_pObjectManager.GetByName("Start Point");
			if (pStart != null)
			{
				location = new Vector3(pStart.X, pStart.Y, 0f);
				c_pSphere.ForceLocation(location);
				c_pSphere.ForceSpeed(pStart.SpeedX, pStart.SpeedY);
				c_pSphere.ForceSpin(pStart.Spin);
			}
			
			file.Close();

		}
		
		public override void Restore()
		{

		}

		public override void Unload()
		{
			c_pResourceGroup.Release();
		}

		public string StartLevel
		{
		     set
		     {
		          c_pStartLevel = value;
		     }
		}
		
		public CResourceGroup ResourceGroup
		{
		     get
		     {
				CResourceGroup group = c_pResourceGroup;
				return group;
		     }
		}

		public static CPlayLevelPhase Instance
		{
		     get
		     {
		     	if (g_pInstance == null) {
					g_pInstance = new CPlayLevelPhase();
				}
				return g_pInstance;
		     }
		}
	}
}
