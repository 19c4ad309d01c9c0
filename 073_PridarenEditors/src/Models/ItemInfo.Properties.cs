namespace Pridaren.Editors.Models
{
    public partial class ItemInfo
    {
        /// <summary>Gets or sets further values shown beside the label (in columns), or an empty array</summary>
        public object[] Properties
        {
            get { return m_properties; }
            set { m_properties = value ?? new object[0]; }
        }

        private object[] m_properties = new object[0];
    }
}
