namespace ScanStore.View
{
    /// <summary>
    /// Mode of interaction with the mouse
    /// </summary>
    public enum ViewerMode
    {
        /// <summary>
        /// Values are set explicitly, so adding modes should keep the existing numbers.
        /// </summary>
        None = 0,
        MoveCenter = 1,
        Pan = 2,
        Fence = 3,
        PickTarget = 4
    }
}
