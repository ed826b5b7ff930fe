using System;

namespace ZENVOBEX.Engine.Resource
{
    partial class CTextwriter : CResource
    {
        #region MEMBERS

        private int c_iWritePosition;
        private int c_iBufferLength;
        
	    private CMesh c_pMesh;

        #endregion


        #region FUNCTIONS

        /// <summary>
        /// Default Version Of RenderText
        /// </summary>
        /// <param name="Text">String Of Text</param>
        /// <param name="X">X-Position</param>
        /// <param name="Y">Y-Position</param>
        /// <param name="Height">Height</param>
        public void RenderText(String Text, float X, float Y, float Width, float Offset, float Height)
        {
            // Shorthand that always passes false for the last flag of the full overload.
            RenderText(Text, X, Y, Width, Offset, Height, false);
        }
        #endregion
    }


}
