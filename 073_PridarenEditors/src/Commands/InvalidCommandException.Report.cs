namespace Pridaren.Editors.Commands
{
    public partial class InvalidCommandException
    {
        /// <summary>Gets or sets whether the failure is shown to the user (true unless set otherwise)</summary>
        public bool ReportError
        {
            get { return m_reportError; }
            set { m_reportError = value; }
        }

        private bool m_reportError = true;
    }
}
