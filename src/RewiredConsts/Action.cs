namespace RewiredConsts
{
    /// <summary>
    /// The ids of the Rewired input actions the code names (the menu button is 2, the next and
    /// previous hall 15 and 16; the UI actions are read by name by RewiredSelectable and the UI
    /// input module).
    /// </summary>
    public static class Action
    {
        public const int MoveHorizontal = 0;
        public const int MoveVertical = 1;
        public const int LookHorizontal = 3;
        public const int LookVertical = 4;
        public const int MouseHorizontal = 5;
        public const int MouseVertical = 6;
        public const int Options = 7;
        public const int UIHorizontal = 8;
        public const int UIVertical = 9;
        public const int UISubmit = 10;
    }
}
