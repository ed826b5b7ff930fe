/*
 * Runs a level in play. Load makes a new resource group and reads the level file through LoadLevel
 * into the world, object and mesh managers. It then stores the first checkpoint and makes the
 * renderers, ball, sky, camera and sounds. Run is called each frame: it reads keys, steps the
 * world, plays bounce sounds, handles checkpoints and the death fade, moves the camera and draws.
 * StartLevel must be set before Load, and Unload releases what Load made.
 */
using System.Windows.Forms;
using System.IO;

using ZENVOBEX.Engine.Resource;

using ZENVOBEX.Engine.Mesh;
using ZENVOBEX.Engine.Rendering;
using ZENVOBEX.Engine.Objects;

using ZENVOBEX.Engine.Math;

using ZENVOBEX.Engine.Sound;
using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.KeyManager;
using ZENVOBEX.Engine.MainMenuPhase;
using ZENVOBEX.Logs;


using Keys = System.Windows.Forms.Keys;

namespace ZENVOBEX.Engine.PlayLevel
{
	class CPlayLevelPhase : CGamePhase
	{
		private static CPlayLevelPhase g_pInstance;

		/// <summary>
		/// True while Space is held, so one press gives one jump.
		/// </summary>
		private bool					c_bIsJumping;

		/// <summary>
		/// Death fade stage: 0 none, 1 fading out, 2 fading back in.
		/// </summary>
		private int 					c_iBallFade;
		/// <summary>
		/// Ball opacity handed to CBall.Render, 1 whole and 0 gone.
		/// </summary>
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

		/// <summary>
		/// File name under levels/ that LoadLevel opens.
		/// </summary>
		private string 					c_pStartLevel;

		private CSky 						c_pSky;
		private CGravitySource 				c_pGravitySource;
		private CBall 						c_pBall;
		
		private CPlayLevelPhase()
		{
			c_pMeshManager = CMeshManager.Instance;

		}

		
		/// <summary>
		/// Reads the world, objects and placed meshes from one binary file in that order. It then
		/// hands the forces and saves to the world and puts the sphere in dynamic slot 0. The
		/// sphere takes the start point's place, speed and spin, or rests at the origin when there
		/// is none. An empty file returns at once and leaves the world null, which Load and Run
		/// treat as an empty level.
		/// </summary>
		private void LoadLevel()
		{
			BinaryReader file = null;
			CObjectStartPoint pStart = null;
			FileStream stream = null;


			stream = new FileStream("levels/" + c_pStartLevel, FileMode.Open);
			if (stream.Length == 0)
			{
				stream.Close();
				return;
			}
			file = new BinaryReader(stream);

			c_pWorldManager = new CWorldManager(file);
			c_pObjectManager.ReadFromFile(file);
			c_pMeshManager.ReadFromFile(file);
			
			c_pWorldManager.SetForces(c_pObjectManager.GetForces());
			c_pWorldManager.SetSaves(c_pObjectManager.GetSaves());
			
			c_pSphere = new CPlayerSphere();
			c_pWorldManager.SetDynamicObject(0, c_pSphere);

			Vector3 location = new Vector3(0,0,0);
			
			c_pSphere.ForceLocation(location); 
			c_pSphere.ForceSpeed(0f, 0f);
			c_pSphere.ForceSpin(0f);
			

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
		
		/// <summary>
		/// Ball within this distance of a save point stores a checkpoint.
		/// </summary>
		private const float s_fSaveRadius = 2.0f;
		/// <summary>
		/// A bounce harder than this in one frame is heard.
		/// </summary>
		private const float s_fBounceSound = 3.0f;

		public override void Load()
		{
			cErrorlog.Instance.StartGroup("Loading level " + c_pStartLevel);
			c_pResourceGroup = new CResourceGroup(CResourceGroup.Instance);
			c_pObjectManager = new CObjectManager(c_pResourceGroup);
			// The mesh manager is shared, so the previous level's placements are cleared before
			// reading.
			c_pMeshManager.Clear();
			// Reset so an empty file is seen as no world.
			c_pWorldManager = null;
			c_pSphere = null;
			LoadLevel();

			Vector3 vStart = new Vector3(0, 0, 0);
			if (c_pWorldManager != null)
			{
				// The first checkpoint is the start.
				c_pWorldManager.Save();
				vStart = c_pSphere.Location;
				c_pRenderer = new CLevelRenderer(c_pResourceGroup, c_pWorldManager.WorldOutlines);
				c_pGravitySource = new CGravitySource(c_pResourceGroup, c_pWorldManager.GetAllForces());
			}
			else
				cErrorlog.Instance.Message("The level is empty.");
			c_pSky = new CSky(c_pResourceGroup);
			c_pBall = new CBall(c_pResourceGroup);
			// The camera starts on the ball, or at the origin for an empty level.
			c_pGameCamera = new CGameCamera(vStart, 30.0f);

			c_pSJump = new CMusic("sounds/jump.wav");
			c_pBounce = new CMusic("sounds/bounce.wav");
			c_pDie = new CMusic("sounds/die.wav");
			c_pLive = new CMusic("sounds/live.wav");

			c_bIsJumping = false;
			c_iBallFade = 0;
			c_fBallFade = 1.0f;
			cErrorlog.Instance.EndGroup();
		}

		/// <summary>
		/// Space jumps, Escape goes back to the main menu.
		/// </summary>
		public override CPhaseReturnData Run(float fTimeDiff)
		{
			CKeyManager pKeys = CKeyManager.Instance;
			if (pKeys.GetKey(Keys.Escape).GoingDown)
				return new CPhaseReturnData(CMainMenu.Instance);

			if (c_pWorldManager != null)
			{
				// One jump a press
				if (pKeys.GetKey(Keys.Space).Down && !c_pSphere.Frozen)
				{
					// The jump sound plays only when the sphere reports a jump; c_bIsJumping stays
					// true while the key is down, so holding Space does not jump again.
					if (!c_bIsJumping && c_pSphere.Jump(c_pWorldManager))
						c_pSJump.Play(false);
					c_bIsJumping = true;
				}
				else
					c_bIsJumping = false;

				c_pWorldManager.Update(fTimeDiff);
				// Bounce is read after the world step, so it reflects this frame.
				if (c_pSphere.Bounce > s_fBounceSound)
					c_pBounce.Play(false);

				// A checkpoint is stored only while the ball is not dying, so a dying state is
				// never saved.
				if (!c_pSphere.Dieing && c_pWorldManager.GetDistanceToSave(c_pSphere.LocationX, c_pSphere.LocationY) < s_fSaveRadius)
					c_pWorldManager.Save();

				// Dying: frozen, it fades out (stage 1), comes back at the checkpoint and fades in
				// (stage 2).
				if (c_pSphere.Dieing && c_iBallFade == 0)
				{
					c_pDie.Play(false);
					c_pSphere.Frozen = true;
					c_iBallFade = 1;
				}
				if (c_iBallFade == 1)
				{
					// At a rate of 2, each fade stage lasts until the summed fTimeDiff reaches
					// 0.5.
					c_fBallFade -= fTimeDiff * 2.0f;
					if (c_fBallFade <= 0.0f)
					{
						c_fBallFade = 0.0f;
						// At full fade the world goes back to the last checkpoint and the ball is
						// revived while unseen.
						c_pWorldManager.Load();
						c_pSphere.Dieing = false;
						c_pLive.Play(false);
						c_iBallFade = 2;
					}
				}
				else if (c_iBallFade == 2)
				{
					c_fBallFade += fTimeDiff * 2.0f;
					if (c_fBallFade >= 1.0f)
					{
						c_fBallFade = 1.0f;
						c_iBallFade = 0;
						// Control returns only once the ball is fully visible again.
						c_pSphere.Frozen = false;
					}
				}

				c_pGameCamera.Follow(c_pSphere.Location, fTimeDiff);
				c_pBall.Update(fTimeDiff);
				c_pGravitySource.Update(fTimeDiff);
			}
			// The sky follows the camera and is drawn even with no world.
			c_pSky.Update(fTimeDiff, c_pGameCamera.X, c_pGameCamera.Y);

			CDirect3d.Instance.BeginFrame(0x00000000);
			c_pSky.Render();
			// The sky is drawn in screen space first, then the camera view is set for the level.
			c_pGameCamera.SetView();
			if (c_pWorldManager != null)
			{
				c_pRenderer.Render();
				c_pMeshManager.Render();
				c_pBall.Render(c_pSphere.Location, c_pSphere.Rotation, c_pSphere.Spin, c_fBallFade);
				c_pGravitySource.Render();
			}
			CDirect3d.Instance.EndFrame();
			return new CPhaseReturnData(this);
		}

		public override void Restore()
		{

		}

		/// <summary>
		/// Releases the group that the level's meshes, textures and shaders were made in, and the
		/// four sounds.
		/// </summary>
		public override void Unload()
		{
			c_pResourceGroup.Release();
			c_pSJump.Release();
			c_pBounce.Release();
			c_pDie.Release();
			c_pLive.Release();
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
