using System;

namespace ZENVOBEX.Engine.Resource
{
    /// <summary>
    /// Resource: Textures
    /// </summary>
    partial class CTexture : CResource
    {
        #region MEMBERS

        /// <summary>
        /// Shared cache of every texture across all groups; looked up by source file name.
        /// </summary>
        static System.Collections.ArrayList c_pTextures = new System.Collections.ArrayList();
        protected String c_pSourceFile;
        protected unsafe __NOGC* NOGC;

        #endregion


        #region PROPERTIES

        /// <summary>
        /// Source File
        /// </summary>
        public String Source
        {
            get
            {
                return c_pSourceFile;
            }
        }
        #endregion


        #region STATIC FUNCTIONS

        /// <summary>
        /// Get A Texture (if it does not exist, it is created)
        /// </summary>
        /// <param name="File">Texture Source</param>
        /// <returns>CTexture: Texture</returns>
        public static unsafe CTexture getTexture(sbyte* File, CResourceGroup Parent)
        {
            for (int iIndex = 0; iIndex < c_pTextures.Count; iIndex++)
            {
                CTexture Texture = (CTexture)c_pTextures[iIndex];

                // Compared by exact string, so the same file given with a different path form
                // yields a second texture.
                if (Texture.Source.Equals(new String(File)))
                {
                    return Texture;
                }
            }

            // The new texture is returned without being added to the list here, so repeat calls
            // only find it if the constructor registers it.
            return new CTexture(Parent, File);
        }
        #endregion

    }


}
