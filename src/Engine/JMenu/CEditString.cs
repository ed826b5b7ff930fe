using System.Text;

namespace ZENVOBEX.Engine.JMenu
{
	/// <summary>
	/// A text buffer paired with a caret index into it.
	/// </summary>
	class CEditString
	{
		StringBuilder c_pValue;
		int c_iEditPosition;
	}
}
