using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;

using Pridaren.Dom;
using PridarenNdb;

namespace Pridaren.Ndb
{
	/// <summary>
	/// Persister that reads Ndb files and writes XML files.
	/// </summary>
	public class DomNdbPersister : DomPersister
	{
		/// <summary>
		/// The XmlResolver used to resolve URI references relative to the file system
		/// and map namespaces to the appropriate schema URIs.
		/// </summary>
		/// <remarks>XmlResourceResolver can be used to map resource URIs
		/// to the appropriate schema URIs.</remarks>
		private XmlResolver m_xmlResolver;

		/// <summary>
		/// Determines whether to handle the specified extension.
		/// </summary>
		private string m_extension;

		/// <summary>
		/// Full path name of current document
		/// </summary>
		private string m_pathName;

		#region Properties
		/// <summary>
		/// Gets or sets the extension.
		/// </summary>
		/// <value>The extension to add onto the end of the Uri.</value>
		public string Extension
		{
			get { return m_extension; }
			set { m_extension = value; }
		}
		#endregion // Properties

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="DomNdbPersister"/> class.
		/// </summary>
		/// <param name="extension">The extension to be handled.</param>
		public DomNdbPersister(String extension)
			: this(new XmlUrlResolver(), extension)
		{
			// Repeats the assignment the chained constructor already made; the value is the same.
			m_extension = extension;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DomNdbPersister"/> class with
		/// the specific xmlResolver.
		/// </summary>
		/// <param name="xmlResolver">The XmlResolver object to use.</param>
		/// <param name="extension">The extension to be handled.</param>
		public DomNdbPersister(XmlResolver xmlResolver, string extension)
		{
			m_xmlResolver = xmlResolver;
			m_extension = extension;
		}
		#endregion // Constructors

		/// <summary>
		/// Determine whether to resolve the given relative URI and if so, return
		/// the absolute URI to use. Returns null if this persister should not handle
		/// retrieving the contents of the URI.
		/// </summary>
		/// <param name="baseUri">The scope at which relative URIs must be interpreted</param>
		/// <param name="relativeUri">The candidate relative URI</param>
		/// <returns>The resolved URI or null if not resolved.</returns>
		public override Uri ResolveUri(Uri baseUri, string relativeUri)
		{
			// Must match extension
			if (!relativeUri.EndsWith("." + m_extension))
				return null;

			// Must be able to map relative URI to schema URI
			Uri schemaUri = m_xmlResolver.ResolveUri(baseUri, relativeUri);
			// Only file-scheme URIs are accepted, and their path is remembered for the next Read
			// call. Read depends on ResolveUri having run first for the same document.
			if (schemaUri.Scheme == Uri.UriSchemeFile)
			{
				// LocalPath removes percent escapes, so a path with spaces reaches the importer
				// as a real file name.
				m_pathName = schemaUri.LocalPath;
				return schemaUri;
			}

			return null;
		}

        public override System.IO.Stream GetReadStream(System.Uri uri)
        {
            // Read closes this stream and opens the file itself through the path remembered by
            // ResolveUri; without a stream the persister's caller never calls Read.
            return File.Exists(uri.LocalPath) ? File.OpenRead(uri.LocalPath) : null;
        }

        public override System.IO.Stream GetWriteStream(System.Uri uri)
        {
            return null;
        }

        /// <summary>
		/// Read a file and construct the corresponding DomObject tree.
		/// </summary>
		/// <param name="stream">The stream to read from.</param>
		/// <returns>The root DomObject for the read file.</returns>
		public override DomObject Read(Stream stream)
		{
			// The stream is not used because the native importer reads from the path, so it is
			// closed right away.
			if( stream != null )
				stream.Close();

			// We read an NDB file via a standard RootDomObject for the SceneDb
			// definition in itscene1.xsd
			XmlQualifiedName qname = new XmlQualifiedName("SceneDb", "itscene1");
			DomMetaElement root = DomSchemaRegistry.GetRootElement(qname);
			DomObject rootDomObject = new DomObject(root);

			// Do our import here
			Cursor currentCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			// If the import throws, the wait cursor is not restored, since there is no finally
			// block.
			NdbToDom.PopulateRootDomObject(m_pathName, rootDomObject);
			Cursor.Current = currentCursor;

			return rootDomObject;
		}

		/// <summary>
		/// Write all DomObject elements to the specified stream using
		/// the predefined XML namespaces and prefixes.
		/// </summary>
		/// <param name="stream">The stream to write the elements to.</param>
		/// <param name="rootDomObject">The root DomObject to write to the stream.</param>
		public override void Write(Stream stream, DomObject rootDomObject)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "\t";
			settings.NewLineHandling = NewLineHandling.Replace;
			settings.NewLineChars = "\r\n";

			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				writer.WriteStartDocument();

				// One schema, chosen by the root type's namespace, supplies the prefixes for every
				// element in the tree.
				DomSchema schema = DomSchemaRegistry.GetSchema(rootDomObject.Type.Name.Namespace);
				WriteElement(rootDomObject, writer, schema, true);

				writer.WriteEndDocument();
				// Close is also called by the using block; calling it twice does no harm.
				writer.Close();
			}
		}

		/// <summary>
		/// Writes a DomObject to the stream recursively.
		/// </summary>
		/// <param name="element">The tree root of the object to write.</param>
		/// <param name="writer">The writer to write to.</param>
		/// <param name="schema">The schema information for the object to write</param>
		/// <param name="isRoot">Is the current element the root DomObject.</param>
		private void WriteElement(DomObject element, XmlWriter writer, DomSchema schema, bool isRoot)
		{
			String elementNamespace = element.MetaElement.QualifiedName.Namespace;
			String elementPrefix = schema.GetPrefix(elementNamespace);

			writer.WriteStartElement(elementPrefix, element.MetaElement.Name, elementNamespace);

			// If we did not populate the item, then it came from an XSD. We only store
			// instance data in Xml.
			DomComplexType complexType = element.Type;

			if (isRoot)
			{
				// Namespace declarations go only on the root so nested elements can reuse the
				// prefixes declared there.
				writer.WriteAttributeString("xmlns", "xsi", null, XmlSchema.InstanceNamespace);
				foreach (XmlQualifiedName qname in schema.Namespaces)
				{
					if (qname.Namespace != elementNamespace)
					{
						// An empty prefix name becomes the default namespace declaration.
						if (qname.Name == String.Empty)
							writer.WriteAttributeString("xmlns", qname.Namespace);
						else
						writer.WriteAttributeString("xmlns", qname.Name, null, qname.Namespace);
					}
				}
			}

			// For derived types, write xsi:type
			if (!Object.ReferenceEquals(element.MetaElement.Type, complexType))
			{
				// xsi:type is written only when the instance type differs from the element's
				// declared type, so reading the file back restores the derived type.
				XmlQualifiedName qname = complexType.Name;
				XmlQualifiedName scopedName =
					new XmlQualifiedName(qname.Name, writer.LookupPrefix(qname.Namespace));
				writer.WriteAttributeString("xsi", "type",
					XmlSchema.InstanceNamespace, scopedName.ToString());
			}

			// Write the attributes
			foreach (DomMetaAttribute metaAttribute in complexType.Attributes)
			{
				Object attribute = element.GetAttribute(metaAttribute.Name);
				// This != compares object references, so boxed values equal to the default are
				// still written.
				if (attribute != null && attribute != metaAttribute.Type.GetDefault())
				{
					writer.WriteAttributeString(metaAttribute.Name,
						metaAttribute.Type.Convert(attribute));
				}
			}

			// Write the value
			if (element.Value != null && element.Value != complexType.ValueType.GetDefault())
			{
				writer.WriteString(complexType.ValueType.Convert(element.Value));
			}

			// Write the children
			foreach (DomMetaElement childType in complexType.Children)
			{
				// Children are written in schema declaration order, not insertion order, so the
				// output follows the schema sequence.
				foreach (DomObject child in element.GetChildren(childType.Name))
				{
					WriteElement(child, writer, schema, false);
				}
			}

			writer.WriteEndElement();
		}
	}
}
