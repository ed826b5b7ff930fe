/*
 * Base for objects placed on a level at a point (X, Y). Subclasses give a Name, fill a property
 * menu (getMenu) and read it back (setMenu), copy themselves, and may mark themselves as forces.
 * Saving writes the Name first, then the position. CObjectManager reads that name back to pick
 * which subclass constructor reads the rest of the record.
 */
using System;

namespace ZENVOBEX.Engine.Objects
{
    /// <summary>
    /// Object
    /// </summary>
    abstract class CObject
    {

        #region MEMBERS

        protected Single c_fX;
        protected Single c_fY;

        #endregion


        #region FUNCTIONS

        public abstract String Name { get; }
        public abstract void getMenu(JMenu.CMenu Menu);
        public abstract void setMenu(JMenu.CMenu Menu);
        public abstract CObject Duplicate();

        /// <summary>
        /// Same as setting X and Y together.
        /// </summary>
        public void Place(float x, float y)
        {
            c_fX = x;
            c_fY = y;
        }

        /// <summary>
        /// The number in a property textbar, in the format getMenu writes; text that is not a
        /// number gives the old value back.
        /// </summary>
        protected static float ReadTextbar(JMenu.CMenu Menu, int Item, float Old)
        {
            // The text is parsed with NumberStyles.Float against a fresh NumberFormatInfo. If
            // parsing fails, Old is returned, so a mistyped field leaves the property as it was.
            System.Globalization.NumberFormatInfo nf = new System.Globalization.NumberFormatInfo();
            nf.CurrencyDecimalSeparator = ",";

            float Value;
            // Item must index a CMenuTextbar in Menu; any other item type makes the cast throw.
            if (float.TryParse(((JMenu.CMenuTextbar)Menu.GetItem(Item)).Value, System.Globalization.NumberStyles.Float, nf, out Value))
            {
                return Value;
            }
            return Old;
        }

        #endregion


        #region PROPERTIES

        public float X
        {
            get
            {
                return c_fX;
            }

            set
            {
                c_fX = value;
            }
        }

        public float Y
        {
            get
            {
                return c_fY;
            }

            set
            {
                c_fY = value;
            }
        }
        #endregion


        #region FORCE VIRTUALS

        /// <summary>
        /// Objects that return true are collected by CObjectManager.GetForces, which casts them to
        /// CObjectForce.
        /// </summary>
        public virtual bool IsForce()
        {
            return false;
        }

        #endregion

        #region READ/WRITE
        /// <summary>
        /// Name must be written first, because CObjectManager.ReadFromFile reads a string before
        /// anything else to choose the type. Overrides can add their fields after these.
        /// </summary>
        public virtual void WriteToFile(System.IO.BinaryWriter Writer)
        {

            Writer.Write(Name);
            Writer.Write(c_fX);
            Writer.Write(c_fY);
        }
        #endregion

    }


}
