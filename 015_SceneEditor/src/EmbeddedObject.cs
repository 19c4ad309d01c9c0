/*
 * Ties a scene object to an object definition by uuid and picks which model file renders it. On
 * the first successful CanAttach, Initialize resolves the definition, lists the models whose
 * converted velvabex file exists, and picks the file for the current dispModel. A later uuid
 * change refreshes the name, the model list and dispModel. Setting dispModel recomputes the file
 * and passes it to the RenderEmbeddedObject interface. GetAttributeEnum offers the model list as
 * dispModel's choices. The default proxy path is used whenever no model file can be resolved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Pridaren.Dom;
using Home.Plugin;
using Home.Object;

namespace SceneEditor
{
	/// <summary>
	/// Represents an emeddedObject object.
	/// </summary>
	public class EmbeddedObject : DomObjectInterface, IDynamicallyEnumerable
	{

		/// <summary>
		/// embeddedObject object complexType.
		/// </summary>
		[DomComplexType("sceneObjectType", SceneEditorNamespace.Version_1_3_0)]
		public static DomComplexType Type;

		[DomMetaAttribute("uuid", "sceneObjectType", SceneEditorNamespace.Version_1_3_0)]
		public static DomMetaAttribute ObjectIdAttribute;

		[DomMetaAttribute("objName", "sceneObjectType", SceneEditorNamespace.Version_1_3_0)]
		public static DomMetaAttribute ObjectNameAttribute;

		[DomMetaAttribute("dispModel", "sceneObjectType", SceneEditorNamespace.Version_1_3_0)]
		public static DomMetaAttribute DisplayModelAttribute;

		/// <summary>
		/// Path given out by ModelVelvabex; null until Initialize runs.
		/// </summary>
		private string m_velvabexFile = null;
		/// <summary>
		/// Choice list for dispModel; every rebuild puts "default" first.
		/// </summary>
		private string[] m_modelList = new string[] { "default" };
		private IObjectDef m_objDef;
		/// <summary>
		/// Relative to the editor resources folder; combined in GetDefaultProxyPath.
		/// </summary>
		private const string m_proxyPath = @"Velvabex\LuaGame.velvabex";
		/// <summary>
		/// Makes Initialize run only once per interface instance, even if CanAttach is called
		/// again.
		/// </summary>
		private bool m_initialized = false;

		public void Initialize(DomObject domObject)
		{
			// The proxy is set first, so an invalid uuid or an unresolved model leaves the proxy
			// in place.
			m_velvabexFile = GetDefaultProxyPath();
			string UUID = domObject.GetAttribute(ObjectIdAttribute).ToString();
			if (Uuid.IsValid(UUID))
			{
				Home.Object.Uuid obj_uuid = new Uuid(UUID);
				m_objDef = ObjectManager.Instance.GetObject(obj_uuid);
				GetVelvabexModelList();
				// A dispModel of "default", or an unknown definition, keeps the proxy; otherwise
				// the resource with that name is looked up, and a null result falls back to the
				// proxy.
				string dispModel = domObject.GetAttribute(DisplayModelAttribute).ToString();
				if (dispModel != "default" && m_objDef != null)
				{
					ObjectResource rsrc = m_objDef.GetResource(dispModel);
					m_velvabexFile = GetVelvabexFromResource(rsrc) ?? GetDefaultProxyPath();
				}
			}
		}

		public static string GetDefaultProxyPath()
		{
			// The combined path is converted to Windows form and lowercased before it is returned.
			string proxyPath = Path.Combine(PathUtilities.GetSceneEditorResources(), m_proxyPath);
			proxyPath = PathUtilities.ConvertToWindowsPath(proxyPath);
			proxyPath = proxyPath.ToLower();
			return proxyPath;
		}

		public string ModelVelvabex
		{
			get { return m_velvabexFile; }
		}

		/// <summary>
		/// Returns null for any attribute other than dispModel.
		/// </summary>
		public string[] GetAttributeEnum(string attr)
		{
			if (attr == DisplayModelAttribute.Name)
			{
				return m_modelList;
			}
			return null;
		}

		protected override bool CanAttach(DomObject domObject)
		{
			bool result = base.CanAttach(domObject);
			// Initialize runs only after the base accepts the object.
			if (result && !m_initialized)
			{
				Initialize(domObject);
				m_initialized = true;
			}
			return result;
		}

		protected override void OnAttributeChanged(AttributeEventArgs e)
		{
			if (e.MetaAttribute.Name == ObjectIdAttribute.Name)
			{
				string UUID = e.NewValue.ToString();
				// An invalid uuid clears the name and resets the choices to just "default".
				if (Uuid.IsValid(UUID))
				{
					Home.Object.Uuid obj_uuid = new Uuid(UUID);
					m_objDef = ObjectManager.Instance.GetObject(obj_uuid);
					if (m_objDef == null)
					{
						InternalObject.SetAttribute(ObjectNameAttribute, "");
					}
					else
					{
						ObjectComponent header = m_objDef.GetComponent("header");
						string nameKey = header.GetData("name").ToString();
						ObjectLocalisedItem localisedItem = m_objDef.GetLocalisedItem(nameKey);
						// Without a localised item, the raw name key is stored as the name.
						if (localisedItem == null)
						{
							InternalObject.SetAttribute(ObjectNameAttribute, nameKey);
						}
						else
						{
							string localised_name = localisedItem.GetLocalisedPhrase(ApplicationLocalisation.Instance.Language);
							InternalObject.SetAttribute(ObjectNameAttribute, localised_name);
						}
						
						GetVelvabexModelList();
					}
				}
				else
				{
					InternalObject.SetAttribute(ObjectNameAttribute, "");
					ResetModelList();
				}
				// A list of exactly two means one usable model besides "default", and that model
				// is selected: ["default","chair"] selects "chair". One entry, or three or more,
				// selects "default". Setting dispModel re-enters this method through the branch
				// below.
				if (m_modelList.Length == 2)
				{
					InternalObject.SetAttribute(DisplayModelAttribute, m_modelList[1]);
				}
				else
				{
					InternalObject.SetAttribute(DisplayModelAttribute, m_modelList[0]);
				}
			}
			else if (e.MetaAttribute.Name == DisplayModelAttribute.Name)
			{
				string newVal = e.NewValue.ToString();
				if (m_objDef == null || newVal == "default")
				{
					m_velvabexFile = GetDefaultProxyPath();
				}
				else
				{
					ObjectResource rsrc = m_objDef.GetResource(e.NewValue.ToString());
					m_velvabexFile = GetVelvabexFromResource(rsrc) ?? GetDefaultProxyPath();
				}
				// Setting VelvabexUri detaches the old geometry; the path must be absolute for new
				// Uri to accept it.
				RenderEmbeddedObject roi = InternalObject.CreateInterface<RenderEmbeddedObject>();
				roi.VelvabexUri = new Uri(m_velvabexFile);
			}
			base.OnAttributeChanged(e);
		}

		/// <summary>
		/// Returns null for a null resource or one that is not an ObjectLocalResource.
		/// </summary>
		public string GetVelvabexFromResource(ObjectResource rsrc)
		{
			if (rsrc == null)
			{
				return null;
			}
			ObjectLocalResource localRsrc = rsrc as ObjectLocalResource;
			if (localRsrc == null)
			{
				return null;
			}
			// Example: ".../Build/chair.mdl" becomes ".../Intermediate/chair.velvabex".
			string velvabexFile = localRsrc.FullFilePath.Replace("/Build/", "/Intermediate/");
			velvabexFile = Path.ChangeExtension(velvabexFile, ".velvabex");
			return velvabexFile;
		}

		public void ResetModelList()
		{
			m_modelList = new string[1];
			m_modelList[0] = "default";
		}

		/// <summary>
		/// The new list replaces m_modelList: "default" first, then the existing models in resource
		/// order. A null definition yields just ["default"].
		/// </summary>
		public void GetVelvabexModelList()
		{
			List<ObjectResource> modelRsrcs = null;
			if (m_objDef == null)
			{
				modelRsrcs = new List<ObjectResource>();
			}
			else
			{
				modelRsrcs = m_objDef.GetResources("model");
			}
			ArrayList list = new ArrayList(1);
			list.Add("default");
			// Only models whose converted velvabex file exists on disk are offered, so every choice
			// can be drawn.
			foreach (ObjectResource rsrc in modelRsrcs)
			{
				string velvabexFile = GetVelvabexFromResource(rsrc);
				if (File.Exists(velvabexFile))
				{
					list.Add(rsrc.Name);
				}
			}
			m_modelList = (string[])list.ToArray(typeof(string));
		}
	}
}
