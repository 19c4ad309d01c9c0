/*
 * Scene document that checks a scene file before it is read and adds sound behaviour after
 * reading. The read, read-complete and write events are wired in the constructor. Before reading,
 * the file must lie under the project root and its version, taken from the root element's xmlns,
 * must equal the configured scene version; otherwise an exception stops the load. After reading,
 * ambient sound and sound zone objects get their interfaces. Before writing, the registered schema
 * is put on the collection, and removing the last sub sound zone also removes its parent.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Services;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Editors.Plugins;
using Pridaren.Games;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;
using Home.Core;

#endregion

using SceneEditor.Sound;
using Pridaren.Games.Editors;

namespace SceneEditor
{
    public class SceneDocument : GameDocument
    {
        public string CurrentVersion
        {
            get
            {
                return Home.Core.Config.Instance.SceneVersion;
            }
        } 

        /// <summary>
        /// Takes the first dot-separated field of the configured version, e.g. "2.5.1" gives 2; a
        /// version with fewer fields makes the minor or revision getters throw.
        /// </summary>
        public int CurrentMajorVersion
        {
            get
            {
                return Int32.Parse( CurrentVersion.Split( '.' )[ 0 ] );
            }
        } 

        public int CurrentMinorVersion
        {
            get
            {
                return Int32.Parse( CurrentVersion.Split( '.' )[ 1 ] );
            }
        }

        public int CurrentRevisionVersion
        {
            get
            {
                return Int32.Parse( CurrentVersion.Split( '.' )[ 2 ] );
            }
        }

        #region Constructor


        /// <summary>
        /// Constructor
        /// </summary>
        public SceneDocument( DomCollection masterCollection, GameEditor editor )
            : base( masterCollection, editor )
        {
            DocumentReading += OnBeforeRead;
            DocumentRead += OnAfterRead;
            DocumentWriting += OnBeforeWrite;
        }



        public static DomCollection CreateCollection( Uri uri )
        {
            DomCollection masterCollection = GameDocument.CreateCollection( uri );

#pragma warning disable 168, 219
            DomObject rootObject = masterCollection.RootDomObject;
#pragma warning restore 168, 219

            return masterCollection;
        }

        protected void OnBeforeRead( object sender, EventArgs e )
        {
            // The project-root check only runs when the document has a path.
            if ( !String.IsNullOrEmpty( PathName ) )
            {
                bool underResourceRoot = false;
                string resourceRoot = Home.Core.PathUtils.GetProjectRoot().ToLower().TrimEnd( '\\', '/' );
                // Walks up from the file's folder one level at a time until the root is found or
                // no parent is left. Each step is simplified, lowercased and stripped of trailing
                // slashes so it compares with the root in the same form. Example: root "C:\Proj\"
                // becomes "c:\proj"; for "C:\Proj\Scenes\a.xml" the walk checks "c:\proj\scenes",
                // then "c:\proj", which matches.
                for ( string parentDir = Home.Core.PathUtils.Simplify( Path.GetDirectoryName( PathName ) ); !String.IsNullOrEmpty( parentDir ); parentDir = Path.GetDirectoryName( parentDir ) )
                {
                    parentDir = Home.Core.PathUtils.Simplify( parentDir ).ToLower().TrimEnd( '\\', '/' );
                    if ( parentDir == resourceRoot )
                    {
                        underResourceRoot = true;
                        break;
                    }
                }

                if ( !underResourceRoot )
                {
                    throw new SceneNotUnderProjectRootException( "Path is not under Resource Root " + resourceRoot, this );
                }
            }

            string version;
            // Every result other than the current version throws, so only a file whose version
            // matches the configured one goes on to be read.
            VersionResult result = CheckVersion( out version );
            switch ( result )
            {
                case VersionResult.kEarlierVersion:
                    {
                        string msg = "This scene file is from an earlier version of the editor, it must be updated before it can be loaded.";
                        throw new SceneDocumentVersionException( msg, this, version, result );
                    }
                case VersionResult.kLaterVersion:
                    {
                        string msg = "This scene file is from an later version of the editor, you must upgrade your editor to load it.";
                        throw new SceneDocumentVersionException( msg, this, version, result );
                    }
                case VersionResult.kInvalidResult:
                    {
                        string msg = "This file has an invalid version number.";
                        throw new SceneDocumentVersionException( msg, this, version, result );
                    }
                case VersionResult.kCurrentVersion:
                default:
                    {
                        break;
                    }
            }

        }

        /// <summary>
        /// kInvalidResult covers a file whose version cannot be found or does not have exactly
        /// three parts.
        /// </summary>
        public enum VersionResult
        {
            kEarlierVersion,
            kCurrentVersion,
            kLaterVersion,
            kInvalidResult
        };

        protected void OnAfterRead( object sender, EventArgs e )
        {
            //Sound
            IList<DomObject> domAmbientSounds = this.MasterCollection.FindType( SceneEditor.Sound.AmbientSound.Type );
            foreach ( DomObject sound in domAmbientSounds )
            {
                sound.CreateInterface<SceneEditor.Sound.AmbientSound>();
            }
            IList<DomObject> domSoundZones = this.MasterCollection.FindType( SceneEditor.Sound.SoundZone.Type );
            foreach ( DomObject sound in domSoundZones )
            {
                sound.CreateInterface<SceneEditor.Sound.SoundZone>();
            }
        }

        protected void OnBeforeWrite( object sender, EventArgs e )
        {
            // The registered schema is put on the collection before each write, so saving uses it
            // and not the schema the file was read with.
            DomSchema schema = DomSchemaRegistry.GetSchema( LevelEditorApplication.SchemaNamespace );
                
            MasterCollection.Schema = schema;
        }

        protected override void OnChildRemoved( object sender, ChildEventArgs e )
        {
            // removing the last sub sound zone also removes its parent
            if ( e.OldChild.Type.Name.Name == "subSoundZoneType" && e.Parent != null )
            {
                // Counts the siblings still held under the same element as the removed child; at
                // zero the grandparent drops the now-empty parent.
                IList<DomObject> Children = e.Parent.GetChildren( e.OldChild.MetaElement );
                if ( Children.Count == 0 && e.Parent.Parent != null )
                    e.Parent.Parent.RemoveChild( e.Parent );
            }
        }

        #endregion Constructor

        private VersionResult CheckVersion( out string version )
        {
            version = GetFileVersion();
            // The fast path is a plain string compare; a version written differently, e.g.
            // "01.2.3" against "1.2.3", goes on to the numeric compare.
            if ( CurrentVersion == version )
            {
                //we are the same as the latest version
                return VersionResult.kCurrentVersion;
            }

            if ( version == null )
                return VersionResult.kInvalidResult;

            String[] versionNumbers = version.Split( '.' );
            // Fields are compared from major to revision and the first difference decides. Example
            // with current "1.2.3": "1.1.9" is earlier at the minor field, "1.3.0" is later. At
            // the revision step, anything not below the current revision is reported as later.
            if ( versionNumbers.Length == 3 )
            {
                int major = Int32.Parse( versionNumbers[ 0 ] );
                int minor = Int32.Parse( versionNumbers[ 1 ] );
                int rev = Int32.Parse( versionNumbers[ 2 ] );

                if ( major < CurrentMajorVersion )
                    return VersionResult.kEarlierVersion;

                if ( major > CurrentMajorVersion )
                    return VersionResult.kLaterVersion;

                if ( minor < CurrentMinorVersion )
                    return VersionResult.kEarlierVersion;

                if ( minor > CurrentMinorVersion )
                    return VersionResult.kLaterVersion;

                if ( rev < CurrentRevisionVersion )
                    return VersionResult.kEarlierVersion;

                return VersionResult.kLaterVersion;
            }

            return VersionResult.kInvalidResult;
        }

        protected string GetFileVersion()
        {
            // The whole file is parsed only to read the root element's xmlns attribute. A missing
            // or malformed file makes Load throw, which stops the read.
            XmlTextReader textReader = new XmlTextReader( this.PathName );
            textReader.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load( textReader );
            string xmlns = doc.DocumentElement.GetAttribute( "xmlns" );
            textReader.Close();
            textReader = null;
            doc = null;
            // The "gap" namespace is mapped to a fixed version of 0.1.0.
            if ( xmlns == "gap" )
            {
                return "0.1.0";
            }
            else
            {
                String regexString = @"http://home.soltaza.net/schema/sceneeditor/(?<version>\d+_\d+_\d+)";
              
                // The namespace ends in a version written with underscores, e.g. "1_2_3", which is
                // turned into "1.2.3"; with no match, the file gets a null version and is rejected
                // as invalid.
                Match match = Regex.Match( xmlns, regexString, RegexOptions.IgnoreCase );
                if ( match.Groups[ "version" ].Success )
                {
                    return match.Groups[ "version" ].Value.Replace( "_", "." );
                }
                else
                    return null;
            }
        }
    
    }
}
