/*
 * Defines the asset records a package lists: a base class holding a source file and a name, each
 * written as an XML attribute, that raises a parameterless change event on every set, and
 * subclasses that differ only in their Description text.
 */
using System;

namespace LUAPackageEditor
{
	public class Asset
	{
		// Member data
		private string	m_SourceFile = string.Empty;
		private string	m_Name = string.Empty;


		public Asset( )
		{
		}

		public delegate void PropertyChangedDelegate(  );
		public event PropertyChangedDelegate OnPropertyChanged;
		
		[System.Xml.Serialization.XmlAttribute("file")]
		[System.ComponentModel.Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string SourceFile
		{
			// Forward slashes become backslashes only on read, and the stored value keeps what was
			// set. For example, "tex/a.jpg" reads back as "tex\a.jpg".
			get { return m_SourceFile.Replace("/","\\"); }
			set 
			{ 
				m_SourceFile = value;
				// The event fires on every set, even when the value is unchanged. When there is no
				// subscriber, the null check skips the call.
				if(OnPropertyChanged!=null)
				{
					OnPropertyChanged(); 
				}
			}
		}

		[System.Xml.Serialization.XmlAttribute("name")]
		public string Name
		{
			get { return m_Name; }
			set 
			{ 
				m_Name = value; 

				if(OnPropertyChanged!=null)
				{
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Placeholder to identify the asset type. This should be 
		/// used by the GUI only. 
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public virtual string Description
		{
			get { return "Base Asset"; }
		}
	}

	public class TextureAsset : Asset
	{
		public TextureAsset()
		{
		}
		public override string Description
		{
			get { return "Texture Asset"; }
		}
	}
	public class SoundStreamAsset : Asset
	{
		public SoundStreamAsset()
		{
		}
		public override string Description
		{
			get { return "Sound Stream"; }
		}
	}

	public class SoundBankAsset : Asset
	{
		public SoundBankAsset()
		{
		}
		public override string Description
		{
			get { return "SCREAM Sound Bank"; }
		}
	}
	public class AnimationAsset : Asset
	{
		public AnimationAsset()
		{
		}
		public override string Description
		{
			get { return "Animation Asset"; }
		}
	}
	public class ModelAsset : Asset
	{
		public ModelAsset()
		{
		}
		public override string Description
		{
			get { return "Model Asset"; }
		}
	}
}
