// Example of the modelling program's side (the host): the window in which the DCC shows the
// objects of its open scene, with the DCC export plug-in applied. Open it inside the stand-in host:
//   DccHost -id=HomeIpc -show=DccEditorExample.dll;DccEditorExample.ObjectEditorWindow;<tools root>;<scene file>;<object type>
using System;
using System.Windows.Forms;
using DccObjectEditor;
using Home.Dcc.Object;
using Home.Object;
using Home.Object.Controls.ObjectListEditor;

namespace DccEditorExample
{
    public class ObjectEditorWindow : Form
    {
        private readonly ObjectsEditor m_editor = new ObjectsEditor();

        public ObjectEditorWindow(string toolsRoot, string sceneFile, string objectType)
        {
            Home.Core.FileUtils.Primer.Initialise(toolsRoot);
            ObjectManager.Create();
            SceneInfo sceneInfo = new SceneInfo(sceneFile, "HomeIpc");
            Text = "Objects of " + sceneInfo.SceneName;
            Size = new System.Drawing.Size(1000, 700);
            Button commit = new Button { Text = "Commit all", Dock = DockStyle.Bottom };
            commit.Click += delegate { m_editor.CommitAll(); };
            m_editor.Dock = DockStyle.Fill;
            m_editor.AddAllObjectsCommittedEventHandler(delegate(object sender, System.Collections.Generic.List<Uuid> uuids)
            {
                Console.WriteLine("committed " + string.Join(" ", uuids.ConvertAll(u => u.ToString()).ToArray()));
            });
            Controls.Add(m_editor);
            Controls.Add(commit);
            m_editor.ApplyPlugin(new DccExportManagerPlugin(sceneInfo, objectType));
            ObjectType type = ObjectTypeCore.GetFromProfileId(objectType);
            Shown += delegate
            {
                m_editor.DoSearch(new SearchInfo { ObjectType = type, FilterString = sceneInfo.GetRelativeFilename(sceneInfo.SceneName + ".mdl") }, sceneInfo);
            };
        }
    }
}
