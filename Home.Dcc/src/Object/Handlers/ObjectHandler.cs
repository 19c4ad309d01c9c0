using Home.Object;

namespace Home.Dcc.Object.Handlers
{
    /// <summary>
    /// An object of a type: it holds the component of that name, and its "model" resource is the
    /// model that the scene exports beside itself ([scene name].mdl). The scene's object is made
    /// through the modelling program (HIPC_CreateObject with the uuid and the type).
    /// </summary>
    public class ObjectHandler : IObjectHandler
    {
        private readonly ObjectType m_type;

        public ObjectHandler(ObjectType type)
        {
            m_type = type;
        }

        private string ComponentName { get { return m_type.ToString().ToLower(); } }

        private static string ModelFile(SceneInfo sceneInfo)
        {
            return sceneInfo.GetRelativeFilename(sceneInfo.SceneName + ".mdl");
        }

        public virtual Uuid Create(Uuid uuid, SceneInfo sceneInfo)
        {
            IObjectDef objectDef = (uuid == null) ? ObjectManager.Instance.CreateObject() : ObjectManager.Instance.GetObject(uuid);
            SafeObjectAccess.ForceGetComponent(objectDef, ComponentName);
            SafeObjectAccess.ForceSetResource(objectDef, "model", "model", ModelFile(sceneInfo));
            global::DccComms.DccComms.Get(sceneInfo.DccId).Call("HIPC_CreateObject", objectDef.Uuid.ToString(), ComponentName);
            return objectDef.Uuid;
        }

        public virtual bool AutoUpdate(Uuid uuid, SceneInfo sceneInfo, ref string message)
        {
            IObjectDef objectDef = ObjectManager.Instance.GetObject(uuid);
            string model = ModelFile(sceneInfo);
            if (objectDef == null || SafeObjectAccess.SafeGetResourceFile(objectDef, "model", null) == model)
                return false;
            SafeObjectAccess.ForceSetResource(objectDef, "model", "model", model);
            message = "Model resource set to " + model;
            return true;
        }

        public virtual bool NeedsManualUpdate(Uuid uuid, SceneInfo sceneInfo, ref string message)
        {
            IObjectDef objectDef = ObjectManager.Instance.GetObject(uuid);
            if (SafeObjectAccess.SafeGetLocalisedNameString(objectDef, "") != "")
                return false;
            message = "The object has no name";
            return true;
        }

        public virtual int GetMaxNumObjects()
        {
            return -1;
        }
    }
}
