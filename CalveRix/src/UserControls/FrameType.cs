namespace CalveRix.UserControls
{
    /// <summary>
    /// PDO frame types (PdoElement.frameType).
    /// </summary>
    public enum FrameType
    {
        frame_std = 0
    }
}
