namespace PLSM2Helper
{
    /// <summary>
    /// Callback type receiving each PagingLandscapeEvent raised by the paging scene manager.
    /// </summary>
    public delegate void PagingLandscapeEventHandler(PagingLandscapeEvent e);
}
