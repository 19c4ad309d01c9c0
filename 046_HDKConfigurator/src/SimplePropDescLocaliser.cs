/*
 * Translates property-description tokens through Localiser.GetString, using the tool and page
 * names given at construction; either name can be changed later through its property.
 */
using Home.Editors.PropertyGridUtils;
using Localisation;
namespace HDKConfigurator
{
    public class SimplePropDescLocaliser : IPropertyDescriptionLocaliser
    {
		private string _toolName;
		public string ToolName
		{
			get { return _toolName; }
			set { _toolName = value; }
		}

		private string _pageName;
		public string PageName
		{
			get { return _pageName; }
			set { _pageName = value; }
		}

		public SimplePropDescLocaliser( string toolName, string pageName )
		{
			_toolName = toolName;
			_pageName = pageName;
		}

		public string Localise(string token)
		{
			return Localiser.GetString(_toolName,_pageName,token);
		}

    }
}
