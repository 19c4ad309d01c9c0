using System;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors;
using Pridaren.Games.Viewers;
using Pridaren.VectorMath;
using Pridaren.Dom.Rendering;
using Pridaren.Graphics;
using System.IO;
using Home.Object;
using SceneEditor.Internal;
using System.Windows.Forms;

namespace SceneEditor
{
	/// <summary>
	/// Editor wrapper for a Lua mini-game; swaps its proxy geometry and localised name whenever the
	/// game attribute changes.
	/// </summary>
	public class LuaGame : HubGame , IProtectedChildren
	{
		// remember to update Velvabex/LuaGame.velvabex when this changes
		const string m_proxyPath = @"Velvabex\LuaGame.velvabex";

		[DomComplexType("luaGameType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
		public static DomComplexType Type = null;

		[DomMetaAttribute("game", "luaGameType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
		public static DomMetaAttribute GameId = null;

		[DomMetaAttribute("gameName", "luaGameType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
		public static DomMetaAttribute GameName = null;

		private string m_velvabexFile;

		/// <summary>
		/// Called after this object has been attached to a DomObject
		/// </summary>
		protected override void OnAfterAttach()
		{
			// set the default number of minimum players - needed for the default beginGame trigger
			InternalObject.SetAttributeIfDefault( MinPlayers, 2 );

			// set the default number of maximum players
			InternalObject.SetAttributeIfDefault( MaxPlayers, 2 );

			// set the default number of player slots
			InternalObject.SetAttributeIfDefault( NumPlayerSlots, 2 );
		}

		public static string GetDefaultProxyPath()
		{
			// Lower-casing gives every caller the same string, so the Uri used as a key in the
			// shared proxy cache matches each time.
			string proxyPath = Path.Combine( PathUtilities.GetSceneEditorResources(), m_proxyPath );
			proxyPath = PathUtilities.ConvertToWindowsPath( proxyPath ).ToLower();
			return proxyPath;
		}

		protected override bool CanAttach( DomObject domObject )
		{
			return base.CanAttach( domObject );
		}

		protected override void OnAttributeChanged( AttributeEventArgs e )
		{
			// if it's the game attribute that changed, we should look up any velvabex file that matches the game name
			if ( e.MetaAttribute.Name == GameId.Name )
			{
				// build path to where velvabex might be
				string path = Path.Combine( PathUtilities.GetBuildFolder(), "MiniGames/" );
				// The game id doubles as the folder name under MiniGames, so the id value has to
				// be usable as a path segment.
				path = Path.Combine( path, e.NewValue.ToString() );

				// The render interface is fetched before the folder check because both branches
				// set its VelvabexUri.
				RenderLuaGame render = InternalObject.CreateInterface<RenderLuaGame>();

				if ( Directory.Exists( path ) == true )
				{
					// replace our geometry
					m_velvabexFile = Path.Combine( path, "proxy.velvabex" );

					// If the folder exists but holds no proxy.velvabex, the current proxy stays in
					// place rather than reverting to the default.
					if ( File.Exists( m_velvabexFile ) )
					{
						render.VelvabexUri = new Uri( m_velvabexFile );
					}
				}
				else
				{
					// revert to the default
					render.VelvabexUri = new Uri( GetDefaultProxyPath() );
				}

				// also want to update the name
				Uuid uuidLook = new Uuid( e.NewValue.ToString() );
				// The same game id is parsed as a Uuid to find the object definition that carries
				// the localised name.
				IObjectDef def = ObjectManager.Instance.GetObject( uuidLook );

				if ( def != null )
				{
					ObjectComponent head = def.GetComponent( "header" );
					string name = head.GetData( "name" ).ToString();
					ObjectLocalisedItem local = def.GetLocalisedItem( name );
					string result = local.GetLocalisedPhrase( ApplicationLocalisation.Instance.Language );

					// The stored name follows the current application language at the time of the
					// change; switching language later does not refresh it.
					InternalObject.SetAttribute( GameName, result );
				}
				else
				{
					MessageBox.Show( "Could not find object with the specified id", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				}
			}

			// method in base will call OnAttributeChanged on the render interface
			base.OnAttributeChanged( e );
		}

		#region IProtectedChildren Members

		/// <summary>
		/// Checks if the child is allowed to be deleted
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public bool CanDeleteChild( DomObject o )
		{
			// Can't delete the triggerhandler
			if ( HubGame.TriggerElement.Type.IsAssignableFrom( o.Type ) )
			{
				// The trigger handler child is protected so the game always keeps its trigger
				// setup.
				return false;
			}

			return true;
		}


		#endregion
	}


}
