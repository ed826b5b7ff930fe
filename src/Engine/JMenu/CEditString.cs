using System.Text;
using System.Windows.Forms;

using ZENVOBEX.Engine.KeyManager;

namespace ZENVOBEX.Engine.JMenu
{
	/// <summary>
	/// A text buffer paired with a caret index into it.
	/// </summary>
	class CEditString
	{
		StringBuilder c_pValue;
		int c_iEditPosition;
		CMenuTextbar c_pTextbar;

		/// <summary>
		/// Types into the textbar's live value, with the caret at its end.
		/// </summary>
		public CEditString(CMenuTextbar Textbar)
		{
			c_pTextbar = Textbar;
			c_pValue = Textbar.RealValue;
			c_iEditPosition = c_pValue.Length;
			c_pTextbar.Caret = c_iEditPosition;
		}

		/// <summary>
		/// Takes this frame's typed characters and editing keys; returns false once Enter, or a
		/// click (MouseClick 3) that the menus did not give back for this textbar, has ended the
		/// typing.
		/// </summary>
		public bool Update(int MouseClick, CMenuReturnValue MenuReturn)
		{
			CKeyManager Keyboard = CKeyManager.Instance;

			foreach (char Typed in Keyboard.Typed)
			{
				c_pValue.Insert(c_iEditPosition, Typed);
				c_iEditPosition++;
			}
			if (Keyboard.GetKey(Keys.Back).GoingDown && c_iEditPosition > 0)
			{
				c_iEditPosition--;
				c_pValue.Remove(c_iEditPosition, 1);
			}
			if (Keyboard.GetKey(Keys.Delete).GoingDown && c_iEditPosition < c_pValue.Length)
			{
				c_pValue.Remove(c_iEditPosition, 1);
			}
			if (Keyboard.GetKey(Keys.Left).GoingDown && c_iEditPosition > 0)
			{
				c_iEditPosition--;
			}
			if (Keyboard.GetKey(Keys.Right).GoingDown && c_iEditPosition < c_pValue.Length)
			{
				c_iEditPosition++;
			}
			c_pTextbar.Caret = c_iEditPosition;

			if (Keyboard.GetKey(Keys.Enter).GoingDown || (MouseClick == 3 && (MenuReturn == null || MenuReturn.Item != c_pTextbar)))
			{
				End();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Ends the typing.
		/// </summary>
		public void End()
		{
			c_pTextbar.Caret = -1;
		}
	}
}
