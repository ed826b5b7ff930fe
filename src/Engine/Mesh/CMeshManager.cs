/*
 * Keeps the mesh types read once from meshes.xml and a list of placed copies of them. Each type is
 * paired with its name by array index. PlaceNewMesh, Duplicate and ReadFromFile add placements,
 * and Render draws them in list order. WriteToFile stores each placement by its type's name, so
 * ReadFromFile can place it again through PlaceNewMesh. The first use of Instance makes the
 * manager and loads every mesh.
 */
using System;
using System.IO;
using System.Collections;

using ZENVOBEX.Engine.Math;
using ZENVOBEX.Util.XML;

namespace ZENVOBEX.Engine.Mesh
{
	class CMeshManager
	{
		private static CMeshManager g_pInstance;

		/// <summary>
		/// Parallel to c_pMeshes: the name at an index belongs to the mesh at that index.
		/// </summary>
		private string[] 	c_pNames;
		private CGameMesh[] c_pMeshes;

		private ArrayList 	c_pPlacedMeshes;

		/// <summary>
		/// Reads the mesh list: one entry per mesh, with its name, texture, vertices and faces.
		/// </summary>
		private CMeshManager()
		{
			FileNode pList;
			using (System.Xml.XmlTextReader pReader = new System.Xml.XmlTextReader("meshes.xml"))
			{
				pReader.MoveToContent();
				pList = new FileNode(pReader);
			}

			c_pNames = new string[pList.ChildCount];
			c_pMeshes = new CGameMesh[pList.ChildCount];
			for (int c = 0; c < pList.ChildCount; c++)
			{
				c_pNames[c] = pList.GetNode(c).GetAttributeValue("name");
				c_pMeshes[c] = new CGameMesh(CResourceGroup.Instance, pList.GetNode(c));
			}
			c_pPlacedMeshes = new ArrayList();
		}

		///<summary>
		///Draws every placed mesh
		///</summary>
		public void Render()
		{
			for (int c = 0; c < c_pPlacedMeshes.Count; c++)
			{
				((CPlacedMesh)c_pPlacedMeshes[c]).Render();
			}
		}

		public static CMeshManager Instance
		{
		     get
		     {
				if (g_pInstance == null)
		           g_pInstance = new CMeshManager();


				return g_pInstance;
		     }
		}

		///<summary>
		///Creates and adds a new mesh to memory at 0,0 in Z 
		///</summary>
		public CPlacedMesh PlaceNewMesh(string name)
		{
			int i;
			CPlacedMesh mesh = null;

			int iMeshIndex = -1;

			// The first exact match wins; an unknown name leaves the index at -1 and the array
			// access below throws.
			for (int c = 0; c < c_pNames.Length; c++)
			{
				if (c_pNames[c].Equals(name))
				{
					iMeshIndex = c;
					break;
				}

			}

			mesh = new CPlacedMesh(c_pMeshes[iMeshIndex]);

			// A new placement goes in front of the first placement of the same mesh, grouping it
			// with them; a mesh not yet placed goes to the end.
			for (i = 0; i < c_pPlacedMeshes.Count; i++)
			{
				if (mesh.Mesh == ((CPlacedMesh)c_pPlacedMeshes[i]).Mesh )
				{
					c_pPlacedMeshes.Insert(i, mesh);
					return mesh;
				}
			}

			c_pPlacedMeshes.Add(mesh);
			return mesh;
		}
		///<summary>
		///Retrieves a placedMesh by comparing its location to the inputted values
		///</summary>
		public CPlacedMesh GetByLocation(float x, float y)
		{
			CPlacedMesh mesh = null;
			int c;

			float X, Y;
			float t;			

			// Any placement nearer than this bound is taken, ties keep the earlier one, and with
			// nothing placed the result is null.
			float maxdist = 100000000.0f;

			for (c = 0; c < c_pPlacedMeshes.Count; c++)
			{
				CPlacedMesh m = (CPlacedMesh)c_pPlacedMeshes[c];

				X = m.X;
				Y = m.Y;

				t = Vector3.GetDistance(X, Y, x, y);
				if (t < maxdist)
				{
					maxdist = t;
					mesh = m;
				}
			}

			return mesh;
		}
		
		public CPlacedMesh Duplicate(CPlacedMesh mesh)
		{
			CPlacedMesh newmesh = null;

			newmesh = new CPlacedMesh(mesh.Mesh);

			newmesh.X = mesh.X;
			newmesh.Y = mesh.Y;
			newmesh.Z = mesh.Z;
			newmesh.R = mesh.R;

			c_pPlacedMeshes.Add(newmesh);
			return newmesh;
		}

		public void Remove(CPlacedMesh mesh)
		{
			c_pPlacedMeshes.Remove(mesh);
		}

		public void WriteToFile(BinaryWriter stream)
		{
			CPlacedMesh mesh = null;
			//Write mesh info
			int i;

			// A ushort count, then per placement its mesh name, X, Y, Z and R, the order
			// ReadFromFile reads back.
			stream.Write((ushort)c_pPlacedMeshes.Count);

			for (i = 0; i < c_pPlacedMeshes.Count; i++)  //Export all meshes
			{
				mesh = (CPlacedMesh)c_pPlacedMeshes[i];		
				stream.Write(c_pNames[Array.IndexOf(c_pMeshes, mesh.Mesh)]);
				stream.Write(mesh.X);
				stream.Write(mesh.Y);

				stream.Write(mesh.Z);
				stream.Write(mesh.R);

			}
		}


		public void ReadFromFile(BinaryReader file)
		{
			CPlacedMesh mesh = null;
			//Read mesh info
			int c;
			// Reading replaces the list, so earlier placements are dropped; PlaceNewMesh may then
			// reorder what is read.
			c_pPlacedMeshes = new ArrayList();

			int count = file.ReadUInt16();
			for (c = 0; c < count; c++)
			{

				var name = file.ReadString();
				mesh = PlaceNewMesh(name);
				mesh.X = file.ReadSingle();
				mesh.Y = file.ReadSingle();
				mesh.Z = file.ReadSingle();
				mesh.R = file.ReadSingle();

			}
		}

		///<summary>
		///Flush all PlacedMeshes
		///</summary>
		public void Clear()
		{
			c_pPlacedMeshes.Clear();
		}

		public string[] NameList
		{
			get { return c_pNames; }
		}
	}
}
