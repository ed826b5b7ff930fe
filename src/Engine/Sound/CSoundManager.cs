/*
 * Sets up DirectSound for the engine window and plays WAV files through it. CSoundManager is made
 * on the first use of Instance, creates the device and loads the background music. Its Update
 * restarts the music whenever it has stopped. Each CMusic registers with the manager, reads a RIFF
 * WAVE file into its own sound buffer, and unregisters on Release; since it needs the device, the
 * first sound made also creates the manager.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ZENVOBEX.Logs;
using ZENVOBEX.Engine.DirectX;

using ZENVOBEX.Engine.Resource;

namespace ZENVOBEX.Engine.Sound
{
	unsafe class CSoundManager
	{
		private static CSoundManager g_pInstance = null;

		private void* NOGC;

		private ArrayList c_pSounds;

		private CMusic c_pMusic;

		/// <summary>
		/// The DirectSound device for the engine's window, and the background music.
		/// </summary>
		private CSoundManager()
		{
			// Set first so the CMusic made below finds this manager through Instance instead of
			// building another.
			g_pInstance = this;
			// The device pointer lives in unmanaged memory so its address can be handed to
			// DirectSoundCreate8.
			NOGC = (void*)Marshal.AllocHGlobal(sizeof(IDirectSound8*));
			CDirect3d.Check(Module.DirectSoundCreate8(null, (IDirectSound8**)NOGC, null), "DirectSoundCreate8");
			CDirect3d.Check(Device->SetCooperativeLevel(CEngine.Instance.Window, DSound.DSSCL_NORMAL), "SetCooperativeLevel sound");
			// Must exist before the music is made, since CMusic adds itself to this list.
			c_pSounds = new ArrayList();
			c_pMusic = new CMusic("sounds/music.wav");
		}

		/// <summary>
		/// Every sound made and not released.
		/// </summary>
		public ArrayList Sounds
		{
			get { return c_pSounds; }
		}

		public void Clean()
		{
		}

		
		
		/// <summary>
		/// Called each frame; it only keeps the background music going.
		/// </summary>
		public void Update(float fTimeDiff)
		{

		     c_pMusic.KeepPlaying();
		}

		public IDirectSound8 * Device
		{
			get { return (IDirectSound8*)(*(int*)NOGC); }
		}

		public static CSoundManager Instance
		{
			get
			{
				if (g_pInstance == null) {
					g_pInstance = new CSoundManager();
				}
				return g_pInstance;
			}
		}

	}

	/// <summary>
	/// A WAV file's PCM in a sound buffer, whose pointer NOGC holds. A file that cannot be read
	/// leaves it unloaded and silent.
	/// </summary>
	unsafe class CMusic
	{
		private void* NOGC;

		private bool c_bLoaded;

		public CMusic(string pFile)
		{
			NOGC = (void*)Marshal.AllocHGlobal(sizeof(IDirectSoundBuffer8*));
			*(IDirectSoundBuffer8**)NOGC = null;
			// Registered before loading, so a sound that fails to load stays listed until Release.
			CSoundManager.Instance.Sounds.Add(this);
			// Any failure to open or parse is logged and leaves the sound unloaded; Play, Stop and
			// Playing then do nothing.
			try
			{
				using (BinaryReader pReader = new BinaryReader(File.OpenRead(pFile)))
					Load(pReader);
			}
			catch (Exception e)
			{
				cErrorlog.Instance.Message("Sound " + pFile + " not loaded: " + e.Message);
			}
		}

		/// <summary>
		/// Reads the RIFF chunks "fmt " and "data" into a new buffer.
		/// </summary>
		private void Load(BinaryReader pReader)
		{
			WAVEFORMATEX vFormat = new WAVEFORMATEX();
			if (new string(pReader.ReadChars(4)) != "RIFF")
				throw new Exception("not a WAV file");
			// The RIFF size is read and ignored; chunks are then read until "data" is found.
			pReader.ReadUInt32();
			if (new string(pReader.ReadChars(4)) != "WAVE")
				throw new Exception("not a WAV file");
			// Other chunks are skipped by their size; reaching the end before "data" makes a read
			// throw, which the constructor catches.
			while (true)
			{
				string pChunk = new string(pReader.ReadChars(4));
				int iSize = pReader.ReadInt32();
				if (pChunk == "fmt ")
				{
					vFormat.wFormatTag = pReader.ReadUInt16();
					vFormat.nChannels = pReader.ReadUInt16();
					vFormat.nSamplesPerSec = pReader.ReadUInt32();
					vFormat.nAvgBytesPerSec = pReader.ReadUInt32();
					vFormat.nBlockAlign = pReader.ReadUInt16();
					vFormat.wBitsPerSample = pReader.ReadUInt16();
					// The fields read take 16 bytes; any extra bytes in the chunk are skipped.
					pReader.ReadBytes(iSize - 16);
				}
				else if (pChunk == "data")
				{
					byte[] pData = pReader.ReadBytes(iSize);
					DSBUFFERDESC vDescription = new DSBUFFERDESC();
					vDescription.dwSize = (uint)sizeof(DSBUFFERDESC);
					vDescription.dwBufferBytes = (uint)pData.Length;
					// Points at the local format, so the fmt chunk must come before data to fill
					// it.
					vDescription.lpwfxFormat = &vFormat;
					CDirect3d.Check(CSoundManager.Instance.Device->CreateSoundBuffer(&vDescription, (IDirectSoundBuffer8**)NOGC, null), "CreateSoundBuffer");

					void* pAudio;
					uint iBytes;
					CDirect3d.Check(Buffer->Lock(0, (uint)pData.Length, &pAudio, &iBytes, null, null, 0), "Lock sound buffer");
					Marshal.Copy(pData, 0, (IntPtr)pAudio, pData.Length);
					CDirect3d.Check(Buffer->Unlock(pAudio, iBytes, null, 0), "Unlock sound buffer");
					// Loaded is set only after the samples are copied into the buffer.
					c_bLoaded = true;
					return;
				}
				else
					pReader.ReadBytes(iSize);
			}
		}

		private IDirectSoundBuffer8* Buffer
		{
			get { return *(IDirectSoundBuffer8**)NOGC; }
		}

		public bool Loaded
		{
			get { return c_bLoaded; }
		}

		/// <summary>
		/// Plays the sound once from its start, or looping.
		/// </summary>
		public void Play(bool bLooping)
		{
			if (!c_bLoaded)
				return;
			Buffer->Stop();
			Buffer->Play(0, 0, bLooping ? DSound.DSBPLAY_LOOPING : 0);
		}

		public void Stop()
		{
			if (c_bLoaded)
				Buffer->Stop();
		}

		public bool Playing
		{
			get
			{
				uint iStatus = 0;
				if (c_bLoaded)
					Buffer->GetStatus(&iStatus);
				// An unloaded sound keeps status 0 and reads as not playing.
				return (iStatus & DSound.DSBSTATUS_PLAYING) != 0;
			}
		}

		/// <summary>
		/// Starts the sound again once it has stopped.
		/// </summary>
		public void KeepPlaying()
		{
			if (!Playing)
				Play(false);
		}

		public void Release()
		{
			if (c_bLoaded)
				Buffer->Release();
			// Cleared so later calls do nothing and the buffer is not released twice.
			c_bLoaded = false;
			CSoundManager.Instance.Sounds.Remove(this);
		}
	}
}
