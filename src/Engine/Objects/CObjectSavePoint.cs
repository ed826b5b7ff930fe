/*
 * Level object that marks a save position and carries only X and Y, with no editable settings:
 * getMenu only clears and refreshes the menu, and setMenu reads nothing.
 */
using System.IO;

namespace ZENVOBEX.Engine.Objects
{
	sealed class CObjectSavePoint : CObject
	{
		public CObjectSavePoint( CObjectSavePoint obj )
		{
			this.c_fX = obj.X;
			this.c_fY = obj.Y;
		}

		/// <summary>
		/// Reads only the two coordinates.
		/// </summary>
		public CObjectSavePoint( BinaryReader Reader )
		{
			this.c_fX = Reader.ReadSingle();
			this.c_fY = Reader.ReadSingle();
		}

		public CObjectSavePoint()
		{

		}

		public override string Name
		{
			get
			{
				return "Save Point";
			}
		}

		public override CObject Duplicate()
		{
			return new CObjectSavePoint( this );
		}

		public override void getMenu( ZENVOBEX.Engine.JMenu.CMenu pMenu )
		{
			pMenu.Clear();
			pMenu.Reval();
		}

		public override void setMenu( ZENVOBEX.Engine.JMenu.CMenu pMenu )
		{
			
		}
	}
}
