/*
 * Serializes a DomObject tree into a binary stream that holds no names or tags, so a reader must
 * walk the same type metadata in the same order to make sense of it. Write wraps the stream in a
 * BinaryWriter and hands the root to WriteObject, which recurses depth first: the object's
 * attributes in type order, then its value, then its children grouped by meta element. Each value
 * goes through WriteAttribute, which sends arrays to WriteArrayAttribute and scalars to
 * WriteSimpleAttribute. SwapBytes is the only state, and both writers read it for every multi-byte
 * number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Pridaren.Pipelines;

namespace Pridaren.Dom
{
    /// <summary>
    /// Persists a DomNode tree to a binary format on disk</summary>
    public class DomBinaryPersister : DomFilePersister
    {
        /// <summary>
        /// Constructor</summary>
        /// <param name="extension">File extension to support</param>
        public DomBinaryPersister(string extension)
            : base(extension)
        {
        }

        /// <summary>
        /// Constructor</summary>
        /// <param name="xmlResolver">Xml resolver</param>
        /// <param name="extension">File extension to support</param>
        public DomBinaryPersister(XmlResolver xmlResolver, string extension)
            : base(xmlResolver, extension)
        {
        }

        /// <summary>
        /// Gets and sets whether to swap the bytes</summary>
        public bool SwapBytes
        {
            get { return m_swapBytes; }
            set { m_swapBytes = value; }
        }

        /// <summary>
        /// Reads a model from stream</summary>
        /// <param name="stream">Stream containing model data</param>
        /// <returns>Always null; reading is not supported</returns>
        public override DomObject Read(Stream stream)
        {
            // The static DomPersister.Read stops at the first persister that resolves the Uri, so
            // if that persister is this one, its caller gets null.
            return null;
        }

        /// <summary>
        /// Writes a DomObject to given stream in binary format</summary>
        /// <param name="stream">Stream to save into</param>
        /// <param name="rootDomObject">DomObject to save</param>
        public override void Write(Stream stream, DomObject rootDomObject)
        {
            // Disposing the BinaryWriter also closes the stream passed in, so the caller cannot
            // use it after Write returns.
            using (BinaryWriter writer = new BinaryWriter(stream))
                WriteObject(rootDomObject, writer);
        }

        private void WriteObject(DomObject domObject, BinaryWriter writer)
        {
            // Attributes are written in Type.Attributes order with no names or markers, so adding
            // or reordering attributes in the type changes the layout.
            foreach (DomMetaAttribute metaAttr in domObject.Type.Attributes)
                WriteAttribute(domObject.GetAttribute(metaAttr), metaAttr.Type, writer);

            // The value is written only when it is non-null, and no flag records this, so the
            // layout depends on the data as well as on the type.
            if (domObject.Value != null)
                WriteAttribute(domObject.Value, domObject.Type.ValueType, writer);

            foreach (DomMetaElement metaElement in domObject.Type.Children)
            {
                // The children are copied into a list so their count is known before any of them
                // is written.
                List<DomObject> children = new List<DomObject>(domObject.GetChildren(metaElement));
                // A count goes first only when the number of children can vary: MinOccurs 0,
                // MaxOccurs 5 with 3 children writes Int32 3 and then three subtrees, while
                // MinOccurs 1, MaxOccurs 1 writes the single subtree alone.
                if (metaElement.MinOccurs != metaElement.MaxOccurs)
                    writer.Write(children.Count);

                foreach (var child in children)
                    WriteObject(child, writer);
            }
        }

        private void WriteAttribute(object value, DomSimpleType type, BinaryWriter writer)
        {
            // value must be non-null here, since GetType is called on it.
            if (value.GetType().IsArray)
            {
                Array array = value as Array;
                // A Length of int.MaxValue marks a variable-length array, which gets an Int32
                // element count first; a fixed-length array of 3 Int32s is written as 12 bare
                // bytes.
                if (type.Length == int.MaxValue)
                    writer.Write(array.Length);
                WriteArrayAttribute(array, type, writer);
            }
            else
                WriteSimpleAttribute(value, type, writer);
        }

        private void WriteSimpleAttribute(object value, DomSimpleType type, BinaryWriter writer)
        {
            // bytes stays null for String and Uri, which write directly, and for any type not
            // listed, which writes nothing.
            byte[] bytes = null;
            switch (type.TypeEnum)
            {
                case DomSimpleType.SimpleType.Int8:
                    // Unboxing requires the boxed value to be exactly a byte; Int8 always takes
                    // one byte.
                    bytes = new byte[] { (byte)value };
                    break;

                case DomSimpleType.SimpleType.Boolean:
                    // BitConverter encodes a bool as a single byte, 1 or 0.
                    bytes = BitConverter.GetBytes((bool)value);
                    break;

                case DomSimpleType.SimpleType.Int16:
                    // When SwapBytes is set, the number passes through Swapper.Swap before
                    // BitConverter emits it in the machine's byte order.
                    bytes = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((Int16)value) : (Int16)value);
                    break;

                case DomSimpleType.SimpleType.Int32:
                    bytes = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((Int32)value) : (Int32)value);
                    break;

                case DomSimpleType.SimpleType.Int64:
                    bytes = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((Int64)value) : (Int64)value);
                    break;

                case DomSimpleType.SimpleType.Single:
                    bytes = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((Single)value) : (Single)value);
                    break;

                case DomSimpleType.SimpleType.Double:
                    bytes = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((Double)value) : (Double)value);
                    break;

                case DomSimpleType.SimpleType.UInt16:
                    bytes = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((UInt16)value) : (UInt16)value);
                    break;

                case DomSimpleType.SimpleType.UInt32:
                    bytes = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((UInt32)value) : (UInt32)value);
                    break;

                case DomSimpleType.SimpleType.UInt64:
                    bytes = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((UInt64)value) : (UInt64)value);
                    break;

                case DomSimpleType.SimpleType.String:
                    // BinaryWriter writes a string as a 7-bit-encoded length followed by UTF-8
                    // bytes, unlike the zero-terminated StringArray elements below.
                    writer.Write(value as string);
                    break;

                case DomSimpleType.SimpleType.Uri:
                    // A Uri is stored as its ToString text, in the same length-prefixed string
                    // format.
                    writer.Write(value.ToString());
                    break;
            }
            if (bytes != null)
                writer.Write(bytes);
        }

        private void WriteArrayAttribute(Array array, DomSimpleType type, BinaryWriter writer)
        {
            // Each numeric case allocates Length times the element size and copies element i to
            // offset i times that size; an Int16Array of 4 gives 8 bytes, with element 3 at offset
            // 6.
            byte[] bytes = null;
            switch (type.TypeEnum)
            {
                case DomSimpleType.SimpleType.Int8Array:
                    // The byte array is written as it is; SwapBytes is not applied to single
                    // bytes.
                    bytes = array as byte[];
                    break;

                case DomSimpleType.SimpleType.BooleanArray:
                    // One byte per element, since BitConverter gives one byte for a bool.
                    bytes = new byte[array.Length];
                    for (int i = 0; i < array.Length; i++)
                    {
                        byte[] tempBytes = BitConverter.GetBytes((bool)array.GetValue(i));
                        tempBytes.CopyTo(bytes, i);
                    }
                    break;

                case DomSimpleType.SimpleType.Int16Array:
                    bytes = new byte[array.Length * 2];
                    for (int i = 0; i < array.Length; i++)
                    {
                        object element=array.GetValue(i);
                        byte[] tempBytes = BitConverter.GetBytes(m_swapBytes ? Swapper .Swap((Int16)element) : (Int16)element);
                        tempBytes.CopyTo(bytes, i * 2);
                    }
                    break;

                case DomSimpleType.SimpleType.Int32Array:
                    bytes = new byte[array.Length * 4];
                    for (int i = 0; i < array.Length; i++)
                    {
                        object element = array.GetValue(i);
                        byte[] tempBytes = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((Int32)element) : (Int32)element);
                        tempBytes.CopyTo(bytes, i * 4);
                    }
                    break;

                case DomSimpleType.SimpleType.Int64Array:
                    bytes = new byte[array.Length * 8];
                    for (int i = 0; i < array.Length; i++)
                    {
                        object element = array.GetValue(i);
                        byte[] tempBytes = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((Int64)element) : (Int64)element);
                        tempBytes.CopyTo(bytes, i * 8);
                    }
                    break;

                case DomSimpleType.SimpleType.SingleArray:
                    bytes = new byte[array.Length * 4];
                    for (int i = 0; i < array.Length; i++)
                    {
                        object element = array.GetValue(i);
                        byte[] tempBytes = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((Single)element) : (Single)element);
                        tempBytes.CopyTo(bytes, i * 4);
                    }
                    break;

                case DomSimpleType.SimpleType.DoubleArray:
                    bytes = new byte[array.Length * 8];
                    for (int i = 0; i < array.Length; i++)
                    {
                        object element = array.GetValue(i);
                        byte[] tempBytes = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((Double)element) : (Double)element);
                        tempBytes.CopyTo(bytes, i * 8);
                    }
                    break;

                case DomSimpleType.SimpleType.UInt16Array:
                    bytes = new byte[array.Length * 2];
                    for (int i = 0; i < array.Length; i++)
                    {
                        object element = array.GetValue(i);
                        byte[] tempBytes = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((UInt16)element) : (UInt16)element);
                        tempBytes.CopyTo(bytes, i * 2);
                    }
                    break;

                case DomSimpleType.SimpleType.UInt32Array:
                    bytes = new byte[array.Length * 4];
                    for (int i = 0; i < array.Length; i++)
                    {
                        object element = array.GetValue(i);
                        byte[] tempBytes = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((UInt32)element) : (UInt32)element);
                        tempBytes.CopyTo(bytes, i * 4);
                    }
                    break;

                case DomSimpleType.SimpleType.UInt64Array:
                    bytes = new byte[array.Length * 8];
                    for (int i = 0; i < array.Length; i++)
                    {
                        object element = array.GetValue(i);
                        byte[] tempBytes = BitConverter.GetBytes(m_swapBytes ? Swapper.Swap((UInt64)element) : (UInt64)element);
                        tempBytes.CopyTo(bytes, i * 8);
                    }
                    break;

                case DomSimpleType.SimpleType.StringArray:
                    int numBytes = 0;
                    // j is the running write position across all strings.
                    int j = 0;
                    // A first pass sizes the buffer: each string takes its length plus one
                    // terminating zero byte.
                    for (int i = 0; i < array.Length; i++)
                        numBytes += (array.GetValue(i) as string).Length+1;
                    bytes = new byte[numBytes];
                    for (int i = 0; i < array.Length; i++)
                    {
                        string s = array.GetValue(i) as string;
                        for (int k = 0; k < s.Length; k++)
                            bytes[j++] = (byte)s[k];
                        bytes[j++] = 0;
                    }
                    break;
            }
            // An empty array still reaches writer.Write as a zero-length buffer and adds nothing.
            if (bytes != null)
                writer.Write(bytes);
        }

        /// <summary>
        /// Defaults to false, so numbers are written in BitConverter's machine byte order unless
        /// SwapBytes is set.
        /// </summary>
        private bool m_swapBytes = false;
    }
}
