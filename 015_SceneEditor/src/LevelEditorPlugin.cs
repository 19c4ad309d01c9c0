/*
 * Hooks the scene editor into the host's plugin start-up. Init lets the base class initialise
 * first, then registers each Dom interface class the editor uses, then binds renderer classes to
 * Dom types through each type's static Type value, and last maps the proxy shape name "geometry"
 * to DisplayProxyGeometry. All of this happens in this one call, and Init returns true whatever
 * the base call reported.
 */
using Pridaren.Dom;
using Pridaren.Editors.Plugins;
using Pridaren.Games.Editors.DisplayProxies;
using SceneEditor.Elements;
using SceneEditor.Graphics;
using SceneEditor.Internal;
using SceneEditor.Settings;
using SceneEditor.Sound;

namespace SceneEditor
{
    /// <summary>
    /// Registers the scene editor's Dom classes and their renderers, once the schemas are loaded.
    /// </summary>
    public class LevelEditorPlugin : PluginBase
    {
        protected override bool Init(PluginDictionary plugins)
        {
            base.Init(plugins);

            // From here down to CylinderPointSound, each class is registered without a Dom type,
            // while every renderer call further down passes the Dom type explicitly.
            DomInterfaceRegistry.RegisterInterface<SceneAssetFolder>();
            DomInterfaceRegistry.RegisterInterface<SceneInterfaces.Asset>();
            // the game's asset folder as the Assets tab, the asset commands and the bank lister read it (Pridaren.Dom.Editors.IAssetFolder)
            DomInterfaceRegistry.RegisterInterface<SceneInterfaces.AssetFolder>();
            DomInterfaceRegistry.RegisterInterface<SceneInterfaces.ObjectRef>();
            DomInterfaceRegistry.RegisterInterface<ScriptedAsset>();
            DomInterfaceRegistry.RegisterInterface<SceneSettings>();
            DomInterfaceRegistry.RegisterInterface<AgeRatingSettings>();
            DomInterfaceRegistry.RegisterInterface<Light>();
            DomInterfaceRegistry.RegisterInterface<Model>();
            DomInterfaceRegistry.RegisterInterface<HomeCamera>();
            DomInterfaceRegistry.RegisterInterface<HomeCameraLookAt>();
            DomInterfaceRegistry.RegisterInterface<IntroCamera>();
            DomInterfaceRegistry.RegisterInterface<PictureHook>();
            DomInterfaceRegistry.RegisterInterface<ScreenDataRef>();
            DomInterfaceRegistry.RegisterInterface<Seat>();
            DomInterfaceRegistry.RegisterInterface<Npc>();
            DomInterfaceRegistry.RegisterInterface<SitDownGame>();
            DomInterfaceRegistry.RegisterInterface<HubGame>();
            DomInterfaceRegistry.RegisterInterface<ArcadeGame>();
            DomInterfaceRegistry.RegisterInterface<BowlingGame>();
            DomInterfaceRegistry.RegisterInterface<ChessGame>();
            DomInterfaceRegistry.RegisterInterface<DraughtsGame>();
            DomInterfaceRegistry.RegisterInterface<PoolGame>();
            DomInterfaceRegistry.RegisterInterface<LuaGame>();
            DomInterfaceRegistry.RegisterInterface<EmbeddedObject>();
            DomInterfaceRegistry.RegisterInterface<RectangleRegion>();
            DomInterfaceRegistry.RegisterInterface<CircleRegion>();
            DomInterfaceRegistry.RegisterInterface<VideoScreen>();
            DomInterfaceRegistry.RegisterInterface<ParticleEffect>();
            DomInterfaceRegistry.RegisterInterface<ActionTrigger>();
            // The sound classes come from SceneEditor.Sound, and each point-sound shape (sphere,
            // cone, cube, cylinder) is registered as a class of its own besides PointSound.
            DomInterfaceRegistry.RegisterInterface<SoundBank>();
            DomInterfaceRegistry.RegisterInterface<SoundUriAsset>();
            DomInterfaceRegistry.RegisterInterface<AmbientSound>();
            DomInterfaceRegistry.RegisterInterface<SoundEmitter>();
            DomInterfaceRegistry.RegisterInterface<SoundPortal>();
            DomInterfaceRegistry.RegisterInterface<SoundZone>();
            DomInterfaceRegistry.RegisterInterface<SubSoundZone>();
            DomInterfaceRegistry.RegisterInterface<PointSound>();
            DomInterfaceRegistry.RegisterInterface<SpherePointSound>();
            DomInterfaceRegistry.RegisterInterface<ConePointSound>();
            DomInterfaceRegistry.RegisterInterface<CubePointSound>();
            DomInterfaceRegistry.RegisterInterface<CylinderPointSound>();

            // Renderers: a region of a video screen draws as the screen, so each type gets one.
            DomInterfaceRegistry.RegisterInterface<RenderHubGame>(HubGame.Type);
            // Each renderer is tied to its Dom type through that type's static Type value, taken
            // from the classes registered above.
            DomInterfaceRegistry.RegisterInterface<RenderLuaGame>(LuaGame.Type);
            DomInterfaceRegistry.RegisterInterface<RenderEmbeddedObject>(EmbeddedObject.Type);
            DomInterfaceRegistry.RegisterInterface<RenderRectangleRegion>(RectangleRegion.Type);
            DomInterfaceRegistry.RegisterInterface<RenderCircleRegion>(CircleRegion.Type);
            DomInterfaceRegistry.RegisterInterface<RenderParticleEffect>(ParticleEffect.Type);
            DomInterfaceRegistry.RegisterInterface<RenderActionTrigger>(ActionTrigger.Type);
            // RenderAxes is registered once per type, for Seat, Npc, HomeCamera and PictureHook,
            // so these four share one renderer class.
            DomInterfaceRegistry.RegisterInterface<RenderAxes>(Seat.Type);
            DomInterfaceRegistry.RegisterInterface<RenderAxes>(Npc.Type);
            DomInterfaceRegistry.RegisterInterface<RenderAxes>(HomeCamera.Type);
            DomInterfaceRegistry.RegisterInterface<RenderAxes>(PictureHook.Type);
            // RenderPointSound is bound to PointSound.Type alone in this list.
            DomInterfaceRegistry.RegisterInterface<RenderPointSound>(PointSound.Type);
            DomInterfaceRegistry.RegisterInterface<RenderSoundPortal>(SoundPortal.Type);
            // RenderSoundZone is registered against SubSoundZone.Type, not SoundZone.Type.
            DomInterfaceRegistry.RegisterInterface<RenderSoundZone>(SubSoundZone.Type);

            // Maps the shape name "geometry" to the DisplayProxyGeometry class, so the proxy shape
            // factory can build that proxy when asked for this name.
            DisplayProxyShapeFactory.RegisterProxyShape("geometry", typeof(DisplayProxyGeometry));
            return true;
        }
    }
}
