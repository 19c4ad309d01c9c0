using Home.Object;

namespace Home.Dcc.Object.Handlers
{
    /// <summary>What a scene does for the objects of one type that it exports.</summary>
    public interface IObjectHandler
    {
        /// <summary>Makes the object (a new one when uuid is null) one of this type for the scene, and its object in the scene; gives its uuid.</summary>
        Uuid Create(Uuid uuid, SceneInfo sceneInfo);

        /// <summary>Brings a loaded object in line with the scene; true (and what changed in message) when it did.</summary>
        bool AutoUpdate(Uuid uuid, SceneInfo sceneInfo, ref string message);

        /// <summary>True (and the problem in message) when the object needs a fix that only the user can make.</summary>
        bool NeedsManualUpdate(Uuid uuid, SceneInfo sceneInfo, ref string message);

        /// <summary>How many objects of this type one scene may export; -1 for any number.</summary>
        int GetMaxNumObjects();
    }
}
