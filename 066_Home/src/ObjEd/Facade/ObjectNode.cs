/*
 * Wraps an object definition and the values reachable from it in a tree of nodes that can be
 * navigated with slash-separated paths and written back. GetObjectNode makes a parentless root.
 * SelectSingleNode splits a path and walks it one step at a time. Each step creates a new node
 * whose kind depends on the runtime type of the current value, with the current node as parent and
 * the step text as name. Setting Value pushes the new value into the parent's container under that
 * name before caching it, so writes rely on the parent link and name that navigation recorded.
 */
using System;
using System.Collections.Generic;
using Home.Object.Dom;
namespace Home.Object.Facade
{
    public class ObjectNode
    {
        /// <summary>
        /// Kinds of wrapped value, used by SetValue to choose how a child's value is written into
        /// this node's value; Odc values and null map to kInvalid.
        /// </summary>
        private enum NodeType
        {
            kObjectDef,
            kComponents,
            kComponent,
            kList,
            kBag,
            kString,
            kOdcData,
            kInvalid
        }

        public object Value
        {
            get { return _value; }
            // The write to the parent happens first, so if it throws, the cached value stays
            // unchanged. When the parent is a bag, list, component or OdcData, the new value lands
            // in that container; for other parent kinds only this node's cache changes.
            set
            {
                SetValue(value);
                _value = value;
            }
        }

        public ObjectNode Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Constructor. Only to be used by other functions in this class.
        /// </summary>
        private ObjectNode( object value, ObjectNode parent, string name )
        {
            _value = value;
            _parent = parent;
            _name = name;
        }

        /// <summary>
        /// Creates the root of a navigation tree with no parent and no name, as the starting point
        /// for SelectSingleNode.
        /// </summary>
        public static ObjectNode GetObjectNode( IObjectDef obj )
        {
            return new ObjectNode( obj, null, null );
        }

        /// <summary>
        /// Returns null instead of throwing. A step that cannot be resolved yields null, and any
        /// further step then throws on it; that throw is caught here, as are a missing dictionary
        /// key or a non-numeric list index. Example: "odc/language/en-GB/name" goes root object
        /// def, its Odc, the same Odc renamed "language", the en-GB OdcData, then a string node
        /// holding the name.
        /// </summary>
        public ObjectNode SelectSingleNode( string path )
        {
            try
            {
                return MultiStep( ConvertPathToSteps( path ) );
            }
            catch ( Exception )
            {
                return null;
            }
        }

        private NodeType GetNodeType()
        {
            // Tests run in order and the first match wins, so a value matching several types is
            // classified by the earliest test.
            if ( _value is IObjectDef ) 
            {
                return NodeType.kObjectDef;
            }
            else if ( _value is Dictionary<string, ObjectComponent> )
            {
                return NodeType.kComponents;
            }
            else if ( _value is ObjectComponent )
            {
                return NodeType.kComponent;
            }
            else if ( _value is ObjectList )
            {
                return NodeType.kList;
            }
            else if ( _value is ObjectBag )
            {
                return NodeType.kBag;
            }
            else if ( _value is String )
            {
                return NodeType.kString;
            }
            else if ( _value is OdcData )
            {
                return NodeType.kOdcData;
            }

            return NodeType.kInvalid;
        }

        private void SetValue(object value)
        {
            // Parent kinds not listed here (object def, component dictionary, string, invalid) get
            // no write, so only the local cache changes.
            switch (_parent.GetNodeType())
            {
                case NodeType.kBag:
                    ( ( ObjectBag )_parent._value )[_name] = value;
                    break;
                // A list child's name is its index as text, e.g. name "2" writes element 2.
                case NodeType.kList:
                    ( ( ObjectList )_parent._value )[Convert.ToInt32( _name )] = value;
                    break;
                case NodeType.kComponent:
                    ( ( ObjectComponent )_parent._value ).SetValue( _name, value );
                    break;
                case NodeType.kOdcData:
                    // The name is stored as given; the three image fields are paths whose
                    // backslashes become forward slashes, e.g. "img\small.png" becomes
                    // "img/small.png".
                    if ( _name == "name" )
                    {
                        ( ( OdcData )_parent._value ).Name = ( value as string );
                    }
                    else
                    {
                        value = (value as string).Replace('\\', '/');
                        switch ( _name )
                        {
                            case "small_image":
                                ( (OdcData)_parent._value ).SmallImage = value as string;
                                break;
                            case "maker_image":
                                ( ( OdcData )_parent._value ).MakerImage = value as string;
                                break;
                            case "large_image":
                                ( ( OdcData )_parent._value ).LargeImage = value as string;
                                break;
                        }                        
                    }
                    break;
            }                
        }

        /// <summary>
        /// Splits on '/' only and keeps empty parts, so a leading, trailing or doubled slash
        /// produces an empty step.
        /// </summary>
        private List<string> ConvertPathToSteps( string path )
        {
            return new List<string>(path.Split('/'));
        }

        /// <summary>
        /// Each step applies to the node returned by the previous one, starting from this node; a
        /// null from one step makes the next throw, which SelectSingleNode turns into null.
        /// </summary>
        private ObjectNode MultiStep( List<string> steps )
        {
            ObjectNode result = this;
            foreach ( string step in steps )
            {
                result = result.SingleStep( step );
            }
            return result;
        }

        /// <summary>
        /// Resolves one step by casting the current value to each supported type, and only the
        /// first successful branch is tried. An unrecognised step falls through to the final null.
        /// Child nodes get this node as parent and the step as name, which the Value setter later
        /// uses to write back.
        /// </summary>
        private ObjectNode SingleStep( string step )
        {
            IObjectDef          id          = _value as IObjectDef;
            Dictionary<string, ObjectComponent> comps   = _value as Dictionary<string, ObjectComponent>;
            ObjectComponent     oc          = _value as ObjectComponent;
            ObjectBag           bag         = _value as ObjectBag;
            ObjectList          list        = _value as ObjectList;
            String              str         = _value as string;
            Odc                 odc         = _value as Odc;
            OdcData             odc_data    = _value as OdcData;

            if( id != null )
            {
                switch ( step ) 
                {
                case "components":
                    return new ObjectNode( id.Components, this, step );                        
                case "metadata":
                    return new ObjectNode( id.Metadata, this, step );
                case "odc":
                    return new ObjectNode( id.Odc, this, step );
                }
            }
            else if( comps != null )
            {
                // Here ".." does not move up: it returns a parentless node over the same
                // dictionary.
                if ( step == ".." )
                {
                    return new ObjectNode( this._value, null, null );
                }
                // Indexing the dictionary throws for an unknown component name, which ends the
                // search through SelectSingleNode's catch.
                return new ObjectNode( comps[ step ], this, step );
            }
            else if ( oc != null )
            {
                if ( step == ".." )
                {
                    // Moves to the component's owner under the name "components", without a parent
                    // link.
                    return new ObjectNode( oc.Parent, null, "components" );
                }
                return new ObjectNode( oc.GetData( step ), this, step );
            }
            else if( bag != null )
            {
                if ( step == ".." )
                {
                    return new ObjectNode( bag.Parent, null, null );
                }
                return new ObjectNode( bag[ step ], this, step );
            }
            else if( list != null )
            {
                if ( step == ".." )
                {
                    return new ObjectNode( list.Parent, null, null );
                }
                // List steps must be numeric text, since Convert.ToInt32 throws otherwise.
                return new ObjectNode(list[Convert.ToInt32(step)], this, step);
            }
            else if ( str != null )
            {
                // Strings have no children; only ".." is accepted, and it returns the recorded
                // parent.
                if (step == "..")
                {
                    return _parent;
                }
            }
            else if ( odc != null )
            {
                // A language code is read only after a "language" step. That step returns the same
                // Odc under the name "language", and the next step, e.g. "en-GB", is then passed
                // to GetLanguageData.
                if ( this.Name == "language" )
                {
                    return new ObjectNode( odc.GetLanguageData( step ), this, step );
                }
                else if ( step == "language") 
                {
                    return new ObjectNode(odc, this, step);
                }
                else if ( step == "Uuid" ) 
                {
                    return new ObjectNode( odc.Uuid, this, step );
                }
                else if ( step == "Version" ) 
                {
                    return new ObjectNode( odc.Version, this, step );
                }
            }
            else if ( odc_data != null )
            {
                // Unknown steps and unset properties both give an empty-string node rather than
                // null, so the path still resolves and can be assigned through Value.
                string odcDataProp = null;
                switch ( step )
                {
                    case "small_image":
                        odcDataProp = odc_data.SmallImage;
                        break;
                    case "maker_image":
                        odcDataProp = odc_data.MakerImage;
                        break;
                    case "large_image":
                        odcDataProp = odc_data.LargeImage;
                        break;
                    case "name":
                        odcDataProp = odc_data.Name;
                        break;
                }
                if ( odcDataProp == null )
                { 
                    odcDataProp = "";
                }
                return new ObjectNode( odcDataProp, this, step );
            }
             
            return null;
        }

        private object _value;
        private ObjectNode _parent;
        private string _name;
    }    
}
