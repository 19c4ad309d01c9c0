/*
 * Serializes the DomObjects in a repository's second collection into one binary file, laid out by
 * the memory image types of the pipeline's SchemaToMemoryImageNode. Do finds that node in the
 * first collection. BuildImageObject then turns each DomObject into a MemoryImageObject byte
 * buffer whose field offsets come from its type chain, parents first. Buffers are appended to
 * m_images at 4-byte aligned addresses. Strings, external arrays and referenced objects get
 * buffers of their own, and the file offset of every pointer written is recorded in
 * m_pointerTable. StreamImageObjects writes the buffers with zero padding between them, then the
 * pointer table and its count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Pridaren.Dom;

namespace Pridaren.Pipelines.MemoryImage
{
    /// <summary>
    /// Meta-type to hold node that can write out binary memory image from a DomDocument based on MemoryImageSchema
    /// </summary>
    public class BuildMemoryImageNode: PipelineNode
    {
        /// <summary>
        /// DomComplexType read from a schema for serializing/deserializing SceComplexAttribute annotated classes
        /// </summary>
        [DomComplexType("buildMemoryImageNodeType", "pipelines")]
        internal static DomComplexType Type = null;
        /// <summary>
        /// Detail - output file path
        /// </summary>
        [DomMetaAttribute("out", "buildMemoryImageNodeType", "pipelines")]
        internal static DomMetaAttribute OutAttribute = null;

        #region MemoryImageObject classs
        /// <summary>
        /// MemoryImageObject implements a byte array (memory image) that contains data inititalized from a DomCollection
        /// MemoryImageIbjects are streamed to a resultant file.
        /// </summary>
        public class MemoryImageObject
        {
            /// <summary>
            /// Byte position of this buffer in the output file, set by PushImageObject; pointers
            /// written into other buffers hold this value.
            /// </summary>
            private int m_address;
            private byte[] m_byteArray;
            /// <summary>
            /// Start offset of each field within m_byteArray, in the flat order of the chain's
            /// fields with parents first; BuildImageObject indexes it through
            /// FindFieldIndexFromList, so both must walk the chain in the same order.
            /// </summary>
            private int[] m_offsets;

            /// <summary>
            /// Sizes the buffer from the type and the ancestors found in typeSet; a parent name
            /// that cannot be found ends the chain. Each type's block starts on a 4-byte boundary,
            /// but fields within one type are packed without alignment. Example: a parent with one
            /// Byte field and a child with one ExternalArray field give offsets 0 and 8, with the
            /// length word at 4 and a 12-byte buffer.
            /// </summary>
            public MemoryImageObject(MemoryImageType type, MemoryImageTypeSet typeSet)
            {
                List<MemoryImageType> typeList = new List<MemoryImageType>();
                typeList.Add(type);
                while (type != null && type.ParentType != null)
                {
                    MemoryImageType t = typeSet.FindMemoryImageTypeByName(type.ParentType);
                    if (t != null)
                        typeList.Add(t);
                    type = t;
                }
                typeList.Reverse(); // reverse - parents first

                List<int> offsets = new List<int>();
                int address = 0;
                foreach (MemoryImageType t in typeList)
                {
                    if ((address % 4) != 0)
                        address += 4 - address % 4;
                    if (t.Fields.Length > 0)
                    {
                        for (int i = 0; i < t.Fields.Length; i++)
                        {
                            // The length word sits just before the pointer, and WriteArray writes
                            // the element count at offset - 4.
                            if (t.Fields[i].Storage == StorageType.ExternalArray)
                                address += 4; // need word for length
                            offsets.Add(address);
                            address += GetFieldSize(t.Fields[i]);
                        }
                    }
                }
                m_byteArray = new byte[address];
                m_offsets = new int[offsets.Count];
                m_offsets = offsets.ToArray();
            }

            /// <summary>
            /// Raw zeroed buffer with no field offsets, used for external array contents and string
            /// characters.
            /// </summary>
            public MemoryImageObject(int byteCount)
            {
                m_byteArray = new byte[byteCount];
            }

            public byte[] ByteArray { get { return m_byteArray; } }
            public int[] Offsets { get { return m_offsets; } }
            public int Address { get { return m_address; } set { m_address = value; } }

            /// <summary>
            /// Bytes taken by one scalar of the type; String and Reference are 4-byte addresses,
            /// and a type not listed yields 0.
            /// </summary>
            public static int GetScalarSize(MemoryImageFieldType type)
            {
                int size = 0;
                switch (type)
                {
                    case MemoryImageFieldType.Bool:
                    case MemoryImageFieldType.Byte:
                        size = 1;
                        break;
                    case MemoryImageFieldType.Short:
                        size = 2;
                        break;
                    case MemoryImageFieldType.Int:
                    case MemoryImageFieldType.Float:
                    case MemoryImageFieldType.String:
                    case MemoryImageFieldType.Reference:
                        size = 4;
                        break;
                    case MemoryImageFieldType.Double:
                        size = 8;
                        break;
                }
                return size;
            }
            /// <summary>
            /// An in-place array takes the scalar size times InPlaceArraySize, so 3 Shorts take 6
            /// bytes; an ExternalArray takes only its 4-byte pointer, because the constructor
            /// reserves its length word separately.
            /// </summary>
            public static int GetFieldSize(MemoryImageField field)
            {
                int size = GetScalarSize(field.Type);
                
                if (field.Storage == StorageType.InPlaceArray)
                {
                    size *= field.InPlaceArraySize;
                }
                else if  (field.Storage == StorageType.ExternalArray)
                {
                    size = 4;
                }
                return size;
            }
        }
        #endregion

        #region BuildMemoryImageNode implementation

        /// <summary>
        /// Every buffer in file order; PushImageObject appends them, so list order matches rising
        /// Address.
        /// </summary>
        List<MemoryImageObject> m_images = new List<MemoryImageObject>();
        /// <summary>
        /// Links each built DomObject to its buffer, so a reference to an object that was already
        /// built reuses that buffer.
        /// </summary>
        Dictionary<DomObject, MemoryImageObject> m_imageMap = new Dictionary<DomObject, MemoryImageObject>();
        /// <summary>
        /// File offsets of every pointer word written for strings, external arrays and references;
        /// these are streamed after the buffers.
        /// </summary>
        List<int> m_pointerTable = new List<int>();
        private SchemaToMemoryImageNode m_schemaToImage;
        /// <summary>
        /// When true, multi-byte values go through Swapper.Swap before BitConverter turns them into
        /// bytes.
        /// </summary>
        private bool m_swapBytes = false;
        private MemoryImageTypeSet m_typeSet;

        public bool SwapBytes { get { return m_swapBytes; } set { m_swapBytes = value; } }
        public MemoryImageTypeSet TypeSet { get { return m_typeSet; } set { m_typeSet = value; } }

        /// <summary>
        /// The first collection must hold the pipeline, and the first SchemaToMemoryImageNode found
        /// in it supplies the type set. When the repository has only one collection, no file is
        /// written.
        /// </summary>
        public override void Do(DomRepository repository)
        {
            // Find SchemaToImageNode from containing Pipeline
            DomCollection schemaCollection = repository[0];
            Pipeline pipeline = schemaCollection.RootDomObject.CreateInterface<Pipeline>();
            if (pipeline != null)
            {
                foreach (IPipelineNode pipelineNode in pipeline.Nodes)
                {
                    m_schemaToImage = pipelineNode as SchemaToMemoryImageNode;
                    if (m_schemaToImage != null) break;
                }
            }
            if (m_schemaToImage == null) throw new InvalidOperationException("Can't find SchemaToImageNode");

            TypeSet = new MemoryImageTypeSet(m_schemaToImage.MemoryImageTypes);
            // Clearing here keeps addresses and pointer entries from an earlier call out of the
            // new file.
            m_images.Clear();
            m_pointerTable.Clear();

            if (repository.Count > 1)
            {
                DomCollection dataCollection = repository[1]; // contains DomObject's generated from the type described in the pipeline schema
                // The root is built recursively, and every object reached through its fields is
                // appended after it.
                BuildImageObject(dataCollection.RootDomObject);
                string path = (string)base.InternalObject.GetAttribute(OutAttribute);
                // FileMode.Create replaces any existing file at the path; the finally block closes
                // it even when streaming throws.
                BinaryWriter writer = new BinaryWriter(new FileStream(path, FileMode.Create));
                try
                {
                    StreamImageObjects(writer);
                }
                finally
                {
                    writer.Close();
                }
            }
            // Only the map is cleared afterwards; m_images and m_pointerTable keep their contents
            // until the next Do.
            m_imageMap.Clear();
        }

        /// <summary>
        /// Initialize list of MemoryImageObject's from a list of DomObject's
        /// </summary>
        /// <param name="list">List of DomObject's</param>
        public MemoryImageObject BuildImageObject(IList<DomObject> list)
        {
            // Builds every object in order and returns the first non-null buffer, or null for an
            // empty list or when no object's type has a memory image type.
            MemoryImageObject imageObject = null;  
            MemoryImageObject tmp = null;
            foreach (DomObject domObject in list)
            {
                tmp = BuildImageObject(domObject);
                if (imageObject == null)
                {
                    imageObject = tmp;
                }
            }
            return imageObject;
        }
        /// <summary>
        /// Initialize a MemoryImageObject from a DomObject
        /// </summary>
        public MemoryImageObject BuildImageObject(DomObject obj)
        {
            // Stays null, and nothing is pushed, when obj's type has no memory image type.
            MemoryImageObject imageObject = null;
            MemoryImageType imageType;
            if (m_typeSet.Dictionary.TryGetValue(obj.Type, out imageType))
            {
                imageObject = new MemoryImageObject(imageType, m_typeSet);
                // Pushed before any field is written, so it gets an address ahead of the strings,
                // arrays and referenced objects its fields append. Its Address is also needed by
                // the pointer-table entries.
                PushImageObject(imageObject, true);
                // Registered before the fields are written, so a reference chain leading back to
                // obj finds this buffer instead of building it again.
                m_imageMap[obj] = imageObject;
                List<MemoryImageType> imageTypeList = new List<MemoryImageType>();
                imageTypeList.Add(imageType);
                // Rebuilds the same parents-first chain the constructor used, so field indexes
                // line up with Offsets.
                while (imageType != null && imageType.ParentType != null)
                {
                    MemoryImageType t = m_typeSet.FindMemoryImageTypeByName(imageType.ParentType);
                    if (t != null)
                        imageTypeList.Add(t);
                    imageType = t;
                }
                imageTypeList.Reverse(); // reverse - parents first

                // Attributes with no matching field are skipped; an array-valued attribute is sent
                // to WriteArray by WriteField.
                foreach (DomMetaAttribute a in obj.Type.Attributes)
                {
                    int ix = FindFieldIndexFromList(imageTypeList, a.Name);
                    MemoryImageField f = FindFieldFromList(imageTypeList, a.Name);
                    if (ix != -1)
                    {
                        WriteField(obj.GetAttribute(a), f, imageObject, imageObject.Offsets[ix]);
                    }
                }

                foreach (DomMetaElement e in obj.Type.Children)
                {
                    int ix = FindFieldIndexFromList(imageTypeList, e.Name);
                    MemoryImageField f = FindFieldFromList(imageTypeList, e.Name);

                    if (ix != -1)
                    {
                        // A child of a simple value type must occur exactly once, or this throws;
                        // its Value is then written like an attribute.
                        if (e.Type.ValueType != null)
                        {
                            if (e.MinOccurs != 1 || e.MaxOccurs != 1)
                                throw new InvalidOperationException("Multi dimensional arrays not supported!");
                            DomObject child = obj.GetChild(e);
                            WriteField(child.Value, f, imageObject, imageObject.Offsets[ix]);
                        }
                        else if (e.MinOccurs != 1 || e.MaxOccurs != 1)
                        {
                            IList<DomObject> list = obj.GetChildren(e);
                            DomObject[] array = new DomObject[list.Count];
                            list.CopyTo(array, 0);
                            WriteField(array, f, imageObject, imageObject.Offsets[ix]);
                        }
                        else
                        {
                            // A single complex child; when it is absent, the field keeps its zero
                            // bytes.
                            DomObject child = obj.GetChild(e);
                            if (child != null)
                            {
                                WriteField(child, f, imageObject, imageObject.Offsets[ix]);
                            }
                        }
                    }
                }
            }
            return imageObject;
        }

        /// <summary>
        /// Index of fieldName within one type's own fields, or -1.
        /// </summary>
        private int FindFieldIndex(MemoryImageType imageType, string fieldName)
        {
            int index = -1;
            int i = 0;
            foreach (MemoryImageField f in imageType.Fields)
            {
                if (f.Name == fieldName)
                {
                    index = i;
                    break;
                }
                ++i;
            }
            return index;
        }

        /// <summary>
        /// Flat index across the chain that counts the fields of earlier types first, matching
        /// Offsets. Example: parent fields a and b plus child field c give c the index 2. The first
        /// match wins, so a name declared by both parent and child resolves to the parent's field.
        /// </summary>
        private int FindFieldIndexFromList(List<MemoryImageType> imageTypeList, string fieldName)
        {
            int index = -1;
            int i = 0;
            foreach (MemoryImageType imageType in imageTypeList)
            {
                foreach (MemoryImageField f in imageType.Fields)
                {
                    if (f.Name == fieldName)
                    {
                        return i;
                    }
                    ++i;
                }
            }
            return index;
        }

        /// <summary>
        /// Same search returning the field itself, or null when no type declares the name.
        /// </summary>
        private MemoryImageField FindFieldFromList(List<MemoryImageType> imageTypeList, string fieldName)
        {
            foreach (MemoryImageType imageType in imageTypeList)
            {
                foreach (MemoryImageField f in imageType.Fields)
                {
                    if (f.Name == fieldName)
                    {
                        return f;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Places the buffer right after the last pushed one, rounded up to a multiple of 4 when
        /// needsPadding is set; the first buffer sits at 0. Example: a previous buffer at 12
        /// holding 5 bytes ends at 17, so the new one goes to 20.
        /// </summary>
        private int PushImageObject(MemoryImageObject imageObject, bool needsPadding)
        {
            int address = 0;
            if (m_images.Count > 0)
            {
                MemoryImageObject top = m_images[m_images.Count - 1];
                address = top.Address + top.ByteArray.Length;
                if (needsPadding && (address % 4) != 0)
                {
                    address += 4 - address % 4;
                }
            }
            imageObject.Address = address;
            m_images.Add(imageObject);
            return address;
        }

        private void WriteField(object value, MemoryImageField field, MemoryImageObject imageObject, int offset)
        {
            // Arrays, from array-valued attributes or repeated children, take the array path;
            // anything else is written as one scalar.
            if (value is Array)
            {
                WriteArray(value as Array, field, imageObject, offset);
                return;
            }
            WriteScalar(value, field.Type, imageObject, offset);
        }

        private void WriteArray(Array array, MemoryImageField field, MemoryImageObject imageObject, int offset)
        {
            MemoryImageObject auxObject = null;
            // External storage: the element count goes into the reserved length word, a new buffer
            // holds the elements, and the field receives that buffer's address. An empty array
            // still pushes a zero-length buffer and records its pointer.
            if (field.Storage == StorageType.ExternalArray)
            {
                auxObject = new MemoryImageObject(MemoryImageObject.GetScalarSize(field.Type) * array.Length);
                byte[] countBuf = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap(array.Length) : array.Length);
                countBuf.CopyTo(imageObject.ByteArray, offset - 4);

                int pointer = PushImageObject(auxObject, true);
                int ptr = pointer;
                byte[] pointerBuf = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap(ptr) : ptr);
                pointerBuf.CopyTo(imageObject.ByteArray, offset);
                // Pointer locations are absolute file offsets, so the owner's Address must already
                // be set.
                m_pointerTable.Add(imageObject.Address + offset);
                int scalarSize = MemoryImageObject.GetScalarSize(field.Type);
                for (int i = 0; i < array.Length; ++i)
                {
                    WriteScalar(array.GetValue(i), field.Type, auxObject, i * scalarSize);
                }
            }
            else
            {
                // In-place storage writes the elements back to back, starting at the field's
                // offset.
                int scalarSize = MemoryImageObject.GetScalarSize(field.Type);
                for (int i = 0; i < array.Length; ++i)
                {
                    WriteScalar(array.GetValue(i), field.Type, imageObject, offset + i * scalarSize);
                }
            }
        }
        /// <summary>
        /// Each case unboxes value to the exact type, so a boxed value of any other type throws
        /// InvalidCastException.
        /// </summary>
        private void WriteScalar(object value, MemoryImageFieldType type, MemoryImageObject imageObject, int offset)
        {
            byte[] buf = null;
            switch (type)
            {
                case MemoryImageFieldType.Bool:
                    buf = BitConverter.GetBytes((bool)value);
                    break;
                case MemoryImageFieldType.Byte:
                    buf = new byte[] { (byte)value };
                    break;
                case MemoryImageFieldType.Int:
                    buf = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((int)value) : (int)value);
                    break;
                case MemoryImageFieldType.Short:
                    buf = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((short)value) : (short)value);
                    break;
                case MemoryImageFieldType.Float:
                    buf = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((float)value) : (float)value);
                    break;
                case MemoryImageFieldType.Double:
                    buf = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((double)value) : (double)value);
                    break;
                case MemoryImageFieldType.String:
                    {
                        string str = value as string;
                        // The buffer is one byte longer than the string, so its last byte stays
                        // zero after the characters; a null value throws here.
                        MemoryImageObject stringObject = new MemoryImageObject(str.Length + 1);
                        int pointer = PushImageObject(stringObject, true);
                        // Each char keeps only its low byte.
                        for (int i = 0; i < str.Length; ++i) // not unicode
                            stringObject.ByteArray[i] = (byte)str[i];
                        int pnt = pointer;
                        buf = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap(pnt) : pnt);
                        m_pointerTable.Add(imageObject.Address + offset);
                    }
                    break;
                case MemoryImageFieldType.Reference:
                    {
                        MemoryImageObject referenceObject = null;
                        // References may be DomObjects or DomUris. A DomUri is resolved first;
                        // either way the object is looked up in m_imageMap.
                        DomObject referenceDomObject = value as DomObject;
                        if (referenceDomObject == null)
                        {
                            DomUri uri = value as DomUri;
                            if (uri != null)
                            {
                                referenceDomObject = uri.Resolve();
                            }
                        }
                        if (referenceDomObject != null)
                        {
                            m_imageMap.TryGetValue(referenceDomObject, out referenceObject);
                        }
                        // Building here appends the referenced object to m_images and recurses
                        // through its own references.
                        if (referenceObject == null && referenceDomObject != null) // not already in imageMap, so go build it
                        {
                            referenceObject = BuildImageObject(referenceDomObject);
                        }
                        // An unresolved reference, or one whose type has no memory image type,
                        // leaves the field zero and adds no pointer-table entry.
                        if (referenceObject != null)
                        {
                            int pointer = referenceObject.Address;
                            int ptr = pointer;
                            buf = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap(ptr) : ptr);
                            buf.CopyTo(imageObject.ByteArray, offset);
                            m_pointerTable.Add(imageObject.Address + offset);
                        }
                    }
                    break;
            }
            if (buf != null)
                buf.CopyTo(imageObject.ByteArray, offset);
        }

        /// <summary>
        /// Writes the buffers in order, with zero bytes up to each next buffer's Address, so every
        /// file offset equals the Address stored in pointers. Example: a 5-byte buffer at 0
        /// followed by one at 8 gets 3 zero bytes between them. After the buffers come the
        /// pointer-table offsets, then their count as the last 4-byte int.
        /// </summary>
        public void StreamImageObjects(BinaryWriter writer)
        {
            for (int i = 0; i < m_images.Count; ++i)
            {
                writer.Write(m_images[i].ByteArray);
                if (i < m_images.Count - 1)
                {
                    int offset = m_images[i + 1].Address - (m_images[i].Address + m_images[i].ByteArray.Length);
                    for (int j = 0; j < offset; ++j)
                        writer.Write((byte)0);
                }
            }

            byte[] intBuf = null;
            for (int i = 0; i < m_pointerTable.Count; ++i)
            {
                intBuf = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap(m_pointerTable[i]) : m_pointerTable[i]);
                writer.Write(intBuf);
            }
            intBuf = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap(m_pointerTable.Count) : m_pointerTable.Count);
            writer.Write(intBuf);
        }
        #endregion
    }
}
