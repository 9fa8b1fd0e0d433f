namespace CalveRix.data
{
    /// <summary>
    /// Filter indexes of the open/save file dialogs.
    /// </summary>
    public class OpenFileDialogEx
    {
        public enum FilterIndices
        {
            DCF_FILTER = 1,
            RENVAREL_FILTER = 2
        }
    }
}
