/*
 * Keeps an arcade game node's screen set up and textured. On the first attach it names the screen
 * child, creates the texture child, sets player counts to one and gives the screen a fixed
 * placement. When a screen_texture child is inserted, its referenced asset becomes the screen
 * region's texture, and the region's previous solid colour is kept in a field. Removing that child
 * restores the colour and clears the texture. Setting the game attribute looks up that object and
 * stores its localised name in gameName.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Graphics;
using Pridaren.VectorMath;
using SceneInterfaces;
using Home.Object;
using SceneEditor.Internal;

namespace SceneEditor
{
	/// <summary>
	/// Represents the ArcadeGame object.
	/// </summary>
	public class ArcadeGame : HubGame, IProtectedChildren
	{
		/// <summary>
		/// ArcadeGame object complexType.
		/// </summary>
		[DomComplexType("arcadeGameType", SceneEditorNamespace.Version_1_3_0)]
		public static DomComplexType Type;

		[DomMetaAttribute("game", "arcadeGameType", SceneEditorNamespace.Version_1_3_0)]
		public static DomMetaAttribute GameAttribute;

		[DomMetaAttribute("gameName", "arcadeGameType", SceneEditorNamespace.Version_1_3_0)]
		public static DomMetaAttribute GameNameAttribute;

		[DomMetaElement("screen", "arcadeGameType", SceneEditorNamespace.Version_1_3_0)]
		public static DomMetaElement ScreenElement;

		[DomMetaElement("screen_texture", "arcadeGameType", SceneEditorNamespace.Version_1_3_0)]
		public static DomMetaElement ScreenTexture;

		/// <summary>
		/// The screen region's solid colour from before a texture replaced it with white, restored
		/// when the texture child is removed; it starts as white, so a removal before any
		/// assignment sets white.
		/// </summary>
		Vec4F m_screenColour = new Vec4F(1.0f, 1.0f, 1.0f, 1.0f);

		protected override bool CanAttach(DomObject domObject)
		{
			DomObject screen = InternalObject.GetOrCreateChild(ScreenElement);
			DomMetaAttribute screenName = screen.Type.GetAttribute("name");
			// A name still at its default marks a first attach: once it is set to "Screen", later
			// CanAttach calls skip this block, so placement and player counts are not reset.
			if (screen.IsAttributeSetToDefault(screenName))
			{
				screen.SetAttributeIfDefault(screenName, "Screen");
				DomObject screenTexture = InternalObject.GetOrCreateChild(ScreenTexture);
				InternalObject.SetAttributeIfDefault(MinPlayers, 1);
				InternalObject.SetAttributeIfDefault(MaxPlayers, 1);
				InternalObject.SetAttributeIfDefault(NumPlayerSlots, 1);
				// Translation, rotation and scale are fixed values applied only on that first
				// attach.
				Pridaren.Games.Viewers.IRenderableNode screenInterface = screen.CreateInterface<Pridaren.Games.Viewers.IRenderableNode>();
				screenInterface.Translation = new Vec3F(0.0f, 1.5f, 0.392f);
				screenInterface.Rotation = new Vec3F(-1.439f, 0.0f, 0.005f);
				screenInterface.Scale = new Vec3F(0.686f, 1.0f, 0.517f);
			}
			return base.CanAttach(domObject);
		}

		protected override void OnChildInserted(ChildEventArgs e)
		{
			// Matches by element name rather than meta element identity.
			if (e.MetaElement.Name == ScreenTexture.Name)
			{
				assignTexture(e.NewChild);
			}
			base.OnChildInserted(e);
		}

		protected override void OnChildRemoved(ChildEventArgs e)
		{
			if (e.MetaElement.Name == ScreenTexture.Name)
			{
				// Undoes assignTexture: the saved colour goes back and the texture is dropped.
				DomObject screen = InternalObject.GetChild(ScreenElement);
				RectangleRegion screenRegion = screen.CreateInterface<RectangleRegion>();
				RenderRectangleRegion renderScreenRegion = screenRegion.InternalObject.CreateInterface<RenderRectangleRegion>();
				renderScreenRegion.SolidColor = m_screenColour;
				renderScreenRegion.ClearTexture();
			}
			base.OnChildRemoved(e);
		}

		protected override void OnAttributeChanged(AttributeEventArgs e)
		{
			if (e.MetaAttribute.Name == GameAttribute.Name)
			{
				// The new value must parse as a Uuid; the header component's "name" data is a key
				// into the object's localised items, and the phrase for the current application
				// language becomes gameName.
				string newVal = e.NewValue.ToString();
				Home.Object.Uuid UUID = new Home.Object.Uuid(newVal);
				IObjectDef game = ObjectManager.Instance.GetObject(UUID);
				ObjectComponent gameComp = game.GetComponent("header");
				string dataKey = gameComp.GetData("name").ToString();
				ObjectLocalisedItem localisedItem = game.GetLocalisedItem(dataKey);
				string localised_phrase = localisedItem.GetLocalisedPhrase(ApplicationLocalisation.Instance.Language);
				InternalObject.SetAttribute(GameNameAttribute, localised_phrase);
			}
			base.OnAttributeChanged(e);
		}

		public override IEnumerable<DomObject> GetChildren()
		{
			// Returns a fresh list holding only screen children, so the texture child does not
			// appear in the hierarchy.
			List<DomObject> result = new List<DomObject>();
			IList<DomObject> screens = InternalObject.GetChildren(ScreenElement);
			if (screens.Count > 0)
			{
				result.AddRange(screens);
			}
			return result;
		}

		/// <summary>
		/// Does nothing unless the child can act as an ObjectRef whose reference is an Asset; the
		/// asset's source uri is parsed and its LocalPath is what the render region receives.
		/// </summary>
		public void assignTexture(DomObject texObj)
		{
			if (texObj.CanCreateInterface<ObjectRef>())
			{
				ObjectRef objref = texObj.CreateInterface<ObjectRef>();
				IDomObjectInterface refObject = objref.Reference;
				if (refObject != null && refObject.Is<Asset>())
				{
					Asset texAsset = refObject.As<Asset>();
					string relativeUriString = texAsset.SourceUri.ToString();
					Uri textureUri = new Uri(relativeUriString);
					DomObject screen = InternalObject.GetChild(ScreenElement);
					RectangleRegion screenRegion = screen.CreateInterface<RectangleRegion>();
					RenderRectangleRegion renderScreenRegion = screenRegion.InternalObject.CreateInterface<RenderRectangleRegion>();
					renderScreenRegion.SetTexture(textureUri.LocalPath);
					// The colour is saved before being overwritten with opaque white (all
					// components 1.0); swapping these two lines would store white and lose the
					// original.
					m_screenColour = renderScreenRegion.SolidColor;
					renderScreenRegion.SolidColor = new Vec4F(1.0f, 1.0f, 1.0f, 1.0f);
				}
			}
		}

		/// <summary>
		/// Screens and triggers, including types derived from them through IsAssignableFrom, cannot
		/// be deleted; every other child can.
		/// </summary>
		public bool CanDeleteChild(DomObject o)
		{
			if (ScreenElement.Type.IsAssignableFrom(o.Type))
			{
				return false;
			}
			if (TriggerElement.Type.IsAssignableFrom(o.Type))
			{
				return false;
			}
			return true;
		}
	}
}
