namespace CalveRix
{
    /// <summary>
    /// Menu code and description of the DCF menus.
    /// </summary>
    public class MenuDictionaryElement
    {
        public string menuCode;
        public string description;
    }
}
