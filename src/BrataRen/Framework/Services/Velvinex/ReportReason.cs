namespace BrataRen.Framework.Services.Velvinex
{
    /// <summary>
    /// This struct holds all the important information about the report reason
    /// </summary>
    public struct ReportReason
    {
        /// <summary>
        /// Both fields are readonly and can be set only through the constructor.
        /// </summary>
        public readonly string id;
        public readonly string text;

        /// <summary>
        /// Optional, if this field is not empty, it means the user can wright his own reason.
        /// </summary>
        public string userText;

        #region Constructors

        /// <param name="id">The string id of the reason (Holding es, ru, other, and all the others id).</param>
        /// <param name="text">The text that will be print on the report reason button.</param>
        /// <param name="userText">[OPTIONAL*] Predefined user text.</param>
        public ReportReason(string id, string text, string userText = "")
        {
            this.id       = id;
            this.text     = text;
            this.userText = userText;
        }

        #endregion
    }
}
