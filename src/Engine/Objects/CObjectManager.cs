/*
 * Owns the level's placed objects. The strings in c_pObjectList serve as type keys: GetNewObject
 * creates an object by name, Render picks an icon texture by name, GetSaves filters by name, and
 * ReadFromFile picks a subclass from the name read off the stream. WriteToFile writes a ushort
 * count followed by each object's own record, and ReadFromFile reads that same layout back. Every
 * icon is drawn with one 2 by 2 square mesh centred on the object, the same area GetByLocation
 * tests.
 */
using System;
using System.Collections.Generic;
using ZENVOBEX.Engine.Resource;
using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.JVertexFormats;

namespace ZENVOBEX.Engine.Objects
{
    /// <summary>
    /// Generic Object Manager
    /// </summary>
    class CObjectManager : Engine.CResource
    {

        #region MEMBERS

        CResourceGroup c_pResourceGroup;

        Engine.Resource.CTexture c_pStartTexture;
        Engine.Resource.CTexture c_pSaveTexture;
        Engine.Resource.CTexture c_pOmniGravTexture;
        Engine.Resource.CMesh c_pIconMesh;

        /// <summary>
        /// Order matters: the code refers to these by index 0 to 3, and the strings must equal the
        /// names objects report and write.
        /// </summary>
        string [] c_pObjectList = 
        {
            "Start Point",
            "Save Point",
            "Omni Gravity",
            "Point Gravity"
        };

        System.Collections.ArrayList c_pObjects;

        #endregion


        #region CONSTRUCTORS

        /// <summary>
        /// No objects yet; their icons are drawn from one square mesh.
        /// </summary>
        public unsafe CObjectManager(CResourceGroup Parent) : base(Parent)
        {
            c_pResourceGroup = Parent;
            c_pObjects = new System.Collections.ArrayList();

            // Only three icons exist; every object that is neither a start point nor a save point
            // uses the gravity icon.
            c_pStartTexture = CTexture.getTexture("textures/start.png", Parent);
            c_pSaveTexture = CTexture.getTexture("textures/save.png", Parent);
            c_pOmniGravTexture = CTexture.getTexture("textures/gravity.png", Parent);

            //A 2 by 2 square round the object, the size GetByLocation picks
            c_pIconMesh = new CMesh(Parent, 6 * PositionColorTexture.Size, D3D9.D3DUSAGE_WRITEONLY, PositionColorTexture.Format, D3D9.D3DPOOL_MANAGED);
            // A white square from (-1, -1), 2 units wide and high, so it is centred on the
            // position it is drawn at.
            PositionColorTexture.Quad((PositionColorTexture*)c_pIconMesh.Lock(), -1, -1, 2, 2, 0, PositionColorTexture.Colour(255, 255, 255, 255), 0, 0, 1, 1);
            c_pIconMesh.Unlock();
        }

        #endregion


        #region FUNCTIONS

        /// <summary>
        /// Draws each object's icon at its place on the level plane.
        /// </summary>
        public void Render()
        {
            for (int i = 0; i < c_pObjects.Count; i++)
            {
                CObject Obj = (CObject)c_pObjects[i];
                if (Obj.Name.Equals(c_pObjectList[0]))
                {
                    c_pStartTexture.Set(0);
                }
                else if (Obj.Name.Equals(c_pObjectList[1]))
                {
                    c_pSaveTexture.Set(0);
                }
                else
                {
                    // Omni and point gravity objects, and any other name, fall through to this
                    // texture.
                    c_pOmniGravTexture.Set(0);
                }
                // Translates to the object's position at scale 1, so the icon covers X-1..X+1 and
                // Y-1..Y+1.
                CDirect3d.Instance.SetWorld(Obj.X, Obj.Y, 0, 1, 1, 0);
                c_pIconMesh.SetBuffer(PositionColorTexture.Size);
                c_pIconMesh.Draw(D3D9.D3DPT_TRIANGLELIST, 0, 2);
            }
        }

        public CObject GetNewObject(string Name)
        {
            CObject ret = null;

            // A new object is added to the list as well as returned; an unknown name adds nothing
            // and returns null.
            if (Name.Equals(c_pObjectList[0]))
            {
                ret = new CObjectStartPoint();
                c_pObjects.Add(ret);
                return ret;
            }

            else if (Name.Equals(c_pObjectList[1]))
            {
                ret = new CObjectSavePoint();
                c_pObjects.Add(ret);
                return ret;
            }

            else if (Name.Equals(c_pObjectList[2]))
            {
                ret = new CObjectOmniGravity();
                c_pObjects.Add(ret);
                return ret;
            }

            else if (Name.Equals(c_pObjectList[3]))
            {
                ret = new CObjectPointGravity();
                c_pObjects.Add(ret);
                return ret;
            }

            return null;
        }

        public void RemoveObject(CObject Remove)
        {
            // ArrayList.Remove removes the first equal entry, and does nothing if there is none.
            c_pObjects.Remove(Remove);
        }

        public void AddObject(CObject Add)
        {
            c_pObjects.Add(Add);
        }

        public CObject GetByName(string Name)
        {
            CObject ret = null;

            // Returns the first object, in list order, whose Name matches.
            for (int i = 0; i < c_pObjects.Count; i++)
            {
                ret = (CObject)c_pObjects[i];
                if (ret.Name.Equals(Name))
                {
                    return ret;
                }
            }

            return null;
        }

        public CObject GetByLocation(float X, float Y)
        {
            CObject ret = null;
            CObject tmp = null;

            for (int i = 0; i < c_pObjects.Count; i++)
            {
                tmp = (CObject)c_pObjects[i];
                // Strict test inside the icon's square. For an object at (5, 5), (5.9, 4.2) hits
                // but (6, 5) misses; when icons overlap, the earlier object in the list is
                // returned.
                if (System.Math.Abs(tmp.X - X) < 1.0f && System.Math.Abs(tmp.Y - Y) < 1.0f)
                {
                    ret = tmp;
                    return ret;
                }
            }
            return null;
        }

        public CObjectForce[] GetForces()
        {
            System.Collections.ArrayList a = new System.Collections.ArrayList();

            //Get A List Of Forces
            CObjectForce[] Return = null;
            CObject Obj = null;

            for (int Index = 0; Index < c_pObjects.Count; Index++)
            {
                Obj = (CObject)c_pObjects[Index];
                if (Obj.IsForce())
                {
                    a.Add(Obj);
                }
            }

            // The size is known only after filtering, so matches are gathered first and then
            // copied into an array of that size.
            Return = new CObjectForce[a.Count];

            for (int Index = 0; Index < a.Count; Index++)
            {
                // The cast throws if an object says IsForce but is not a CObjectForce.
                Return[Index] = (CObjectForce)a[Index];
            }

            return Return;
        }
        public CObject[] GetSaves()
        {
            System.Collections.ArrayList a = new System.Collections.ArrayList();

            //Get A List Of Saves
            CObject[] Return = null;
            CObject Obj = null;

            for (int Index = 0; Index < c_pObjects.Count; Index++)
            {
                Obj = (CObject)c_pObjects[Index];
                // Save points are found by name, not by type.
                if (Obj.Name.Equals(c_pObjectList[1]))
                {
                    a.Add(Obj);
                }
            }

            Return = new CObject[a.Count];

            for (int Index = 0; Index < a.Count; Index++ )
            {
                Return[Index] = (CObject)a[Index];
            }

            return Return;
        }
        #endregion


        #region READ/WRITE
        /// <summary>
        /// Save All Objects To Output File
        /// </summary>
        /// <param name="Writer">Output File</param>
        public void WriteToFile(System.IO.BinaryWriter Writer)
        {

            // The count is stored as a ushort, so the file format holds at most 65535 objects.
            Writer.Write((ushort)(c_pObjects.Count));

            //Save All
            for (int i = 0; i < c_pObjects.Count; i++)
            {
                ((CObject)(c_pObjects[i])).WriteToFile(Writer);
            }
        }

        /// <summary>
        /// Open Objects From Input File
        /// </summary>
        /// <param name="Reader">Input File</param>
        public void ReadFromFile(System.IO.BinaryReader Reader)
        {
            string Name = null;
            // Objects read are appended after any already held; the list is not emptied first.
            ushort Count = Reader.ReadUInt16();

            for (int Index = 0; Index < Count; Index++)
            {
                //Read Name
                Name = Reader.ReadString();

                //Start
                if (Name.Equals(c_pObjectList[0]))
                {
                    // Each constructor receives the reader positioned just after the name and
                    // reads the rest of its record.
                    c_pObjects.Add(new CObjectStartPoint(Reader));
                }

                //Save
                if (Name.Equals(c_pObjectList[1]))
                {
                    c_pObjects.Add(new CObjectSavePoint(Reader));
                }

                //Omni Gravity
                if (Name.Equals(c_pObjectList[2]))
                {
                    c_pObjects.Add(new CObjectOmniGravity(Reader));
                }

                //Point Gravity
                if (Name.Equals(c_pObjectList[3]))
                {
                    c_pObjects.Add(new CObjectPointGravity(Reader));
                }
            }
        }
        #endregion

        #region PROPERTIES

        public String [] NameList
        {
            get
            {
                // Returns the array itself, not a copy, so changing its entries changes the keys
                // used throughout this class.
                return c_pObjectList;
            }
        }

        #endregion

    }


}
