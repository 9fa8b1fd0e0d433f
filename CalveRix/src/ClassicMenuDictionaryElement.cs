namespace CalveRix
{
    /// <summary>
    /// Menu code and description of the classic menus.
    /// </summary>
    public class ClassicMenuDictionaryElement
    {
        public string menuCode;
        public string description;
    }
}
