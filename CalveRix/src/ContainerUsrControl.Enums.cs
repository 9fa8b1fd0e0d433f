namespace CalveRix
{
    public partial class ContainerUsrControl
    {
        /// <summary>
        /// Node icon sets for DevicesUsrControl.SetNodeIcons.
        /// </summary>
        public enum NODEICON
        {
            NONE = 0
        }
    }
}
