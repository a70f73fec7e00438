namespace NBlock.MVCControl
{
    /// <summary>
    /// 窗体主题
    /// </summary>
    public enum Theme
    {
        /// <summary>
        /// Blue is the only theme, so it is also the default value.
        /// </summary>
        Blue
    }
}
