using System.Windows.Forms;
using Home.Object;

namespace Home.ObjectEditor
{
    /// <summary>
    /// Save As: asks for the copy's name; the copy gets a new uuid (SelectedUuid, null when
    /// cancelled or the name is empty).
    /// </summary>
    public class SaveAsForm : NewObjectForm
    {
        public SaveAsForm(IObjectDef obj) : base("SaveObjectAs")
        {
            m_name.Text = obj.GetComponent("header").GetData("name") + " copy";
            FormClosing += (s, e) =>
            {
                if (NewName.Length > 0)
                {
                    SelectedUuid = Uuid.NewUuid();
                }
            };
        }

        public Uuid SelectedUuid { get; private set; }

        public string NewName
        {
            get { return NameValue; }
        }
    }
}
