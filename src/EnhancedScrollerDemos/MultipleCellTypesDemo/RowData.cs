namespace EnhancedScrollerDemos.MultipleCellTypesDemo
{
    /// <summary>
    /// This is the data that will be displayed in our regular cells
    /// </summary>
    public class RowData : Data
    {
        public string userName;
        /// <summary>
        /// Path inside a Resources folder, without file extension.
        /// </summary>
        public string userAvatarSpritePath;
        public ulong userHighScore;
    }
}
