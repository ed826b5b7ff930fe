namespace ZENVOBEX.Engine.JMenu
{
    /// <summary>
    /// CMenuReturnValue Class
    /// </summary>
    class CMenuReturnValue
    {


        #region MEMBERS

        public string Menu;
        public string Name;
        public string Value;
        public CMenuItem Item;

        #endregion


        #region CONSTRUCTORS

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_Name">Name</param>
        /// <param name="_Value">Value</param>
        public CMenuReturnValue(string _Menu, string _Name, string _Value)
        {
            // Menu holds the title of the source menu; Name holds the event name, and Value the
            // item value.
            Menu = _Menu;
            Name = _Name;
            Value = _Value;
        }
        /// <summary>
        /// A button's event name alone.
        /// </summary>
        /// <param name="_Name">Name</param>
        public CMenuReturnValue(string _Name) : this(_Name, null)
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_Name">Name</param>
        /// <param name="_Value">Value</param>
        public CMenuReturnValue(string _Name, string _Value)
        {
            // Used for button templates and drag results; the menu title is filled in when a click
            // is handled.
            Menu = null;
            Name = _Name;
            Value = _Value;
        }

        #endregion

    }


}
