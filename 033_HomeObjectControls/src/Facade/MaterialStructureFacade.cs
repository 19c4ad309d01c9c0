/*
 * Builds nested views of an object's materials: InitializeBindings follows the object's clothing
 * component to the first entry of its models list and that model's materials, adds a MaterialView
 * per material bag with a MapView per map bag inside it, and records each MapView so GetMapViews
 * can hand them out.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Home.Object.Controls.Facade
{
    /// <summary>
    /// The materials of an object's first clothing model, one MaterialView each, holding one
    /// MapView for each of its texture maps.
    /// </summary>
    public class MaterialStructureFacade : UserControl
    {
        private readonly FlowLayoutPanel m_panel = new FlowLayoutPanel();
        private readonly List<MapView> m_mapViews = new List<MapView>();

        public MaterialStructureFacade()
        {
            m_panel.Dock = DockStyle.Fill;
            m_panel.AutoScroll = true;
            m_panel.FlowDirection = FlowDirection.TopDown;
            m_panel.WrapContents = false;
            Controls.Add(m_panel);
        }

        public List<MapView> GetMapViews()
        {
            // Returns a copy, so callers can't add to or remove from the facade's own list.
            return new List<MapView>(m_mapViews);
        }

        public void InitializeBindings(Uuid uuid)
        {
            // Both are cleared first, so a second call replaces the earlier views instead of
            // adding to them.
            m_panel.Controls.Clear();
            m_mapViews.Clear();
            IObjectDef objectDef = ObjectManager.Instance.GetObject(uuid);
            ObjectComponent clothing = (objectDef == null) ? null : objectDef.GetComponent("clothing");
            ObjectList models = (clothing == null) ? null : clothing.GetData("models") as ObjectList;
            ObjectBag model = (models == null || models.Count == 0) ? null : models[0] as ObjectBag;
            ObjectList materials = (model == null) ? null : model["materials"] as ObjectList;
            // Any missing link, such as no object, no clothing component, an empty models list or
            // a first model with no materials list, leaves the panel empty.
            if (materials == null)
                return;
            foreach (ObjectBag materialBag in materials)
            {
                MaterialView materialView = new MaterialView();
                materialView.Initialise(materialBag, objectDef);
                FlowLayoutPanel maps = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
                materialView.MapContainer.Controls.Add(maps);
                foreach (ObjectBag mapBag in (ObjectList)materialBag["maps"])
                {
                    MapView mapView = new MapView();
                    mapView.Initialize(mapBag, objectDef);
                    maps.Controls.Add(mapView);
                    m_mapViews.Add(mapView);
                }
                m_panel.Controls.Add(materialView);
            }
        }
    }
}
