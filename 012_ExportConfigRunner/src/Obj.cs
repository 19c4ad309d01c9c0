/*
 * A node of the tree that XmlSerializer builds from an export config file, holding name and type
 * attributes, its own Param elements and nested child nodes. Lookups scan the lists in order and
 * return the first match. When nothing matches they throw NullReferenceException instead of
 * returning null, so any caller that may miss has to catch it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ExportConfigRunner
{
	public class Obj
	{
		[XmlAttribute("name")]
		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

		[XmlAttribute("type")]
		public string Type
		{
			get
			{
				return m_type;
			}
			set
			{
				m_type = value;
			}
		}

		/// <summary>
		/// With XmlElement on a list, each Param element sits directly under its Obj with no
		/// wrapper element, which the XPath /Obj/Param relies on.
		/// </summary>
		[XmlElement("Param")]
		public List<Param> Params
		{
			get
			{
				return m_params;
			}
			set
			{
				m_params = value;
			}
		}

		/// <summary>
		/// XmlArrayItem alone keeps the default wrapper element named after the property, so
		/// children are read from Objects/Object elements.
		/// </summary>
		[XmlArrayItem("Object")]
		public List<Obj> Objects
		{
			get
			{
				return m_objs;
			}
			set
			{
				m_objs = value;
			}
		}

		/// <summary>
		/// Every key gets Global.NotInited as its value. Existing keys are not checked, so a
		/// repeated key adds a second Param that GetParam never reaches.
		/// </summary>
		public void AddParams(params string[] keys)
		{
			foreach (string key in keys)
			{
				AddParam(key, Global.NotInited);
			}
		}

		public void AddParam(string key, string value)
		{
			m_params.Add(new Param(key, value));
		}

		public void ClearParams()
		{
			m_params.Clear();
		}

		public void AddObject(Obj obj)
		{
			this.m_objs.Add(obj);
		}

		public void SetParam(string key, string value)
		{
			GetParam(key).Value = value;
		}

		/// <summary>
		/// If keys repeat, the first one added wins. ExportConfig calls this with an empty key to
		/// read the toggles string.
		/// </summary>
		public Param GetParam(string key)
		{
			foreach (Param param in m_params)
			{
				if (param.Key == key)
				{
                    return param;
				}
			}
            throw new System.NullReferenceException("Could not find parameter with key=" + key);
		}

		public Obj GetChild(string type, string name)
		{
			foreach (Obj obj in m_objs)
			{
				if (obj.Type == type && obj.Name == name)
				{
                    return obj;
				}
			}
            throw new System.NullReferenceException("Could not find object with type=" + type);
		}

        public Obj GetNamedChild(string name)
        {
            foreach (Obj obj in m_objs)
            {
                if (obj.Name == name)
                {
                    return obj;
                }
            }
            throw new System.NullReferenceException("Could not find object with type=" + name);
        }



		public Obj GetTypedChild(string type)
		{
			foreach (Obj obj in m_objs)
			{
				if (obj.Type == type)
				{
                    return obj;
				}
			}
            throw new System.NullReferenceException("Could not find object with type=" + type);
		}

        /// <summary>
        /// Unlike the single-child lookups, no match gives an empty list instead of an exception.
        /// </summary>
        public List<String> GetChildNamesOfType(string type)
        {
            List<String> objNames = new List<String>();

            foreach (Obj obj in m_objs)
            {
                if (obj.Type == type)
                {
                    objNames.Add(obj.Name);
                }
            }

            return objNames;
        }

		private string m_name = Global.NotInited;
		private string m_type = Global.NotInited;
		private List<Param> m_params = new List<Param>();
		private List<Obj> m_objs = new List<Obj>();
	}
} // namespace
