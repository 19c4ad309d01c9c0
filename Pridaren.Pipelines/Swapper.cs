/*
 * Reverses byte order, either of single values through BitConverter or of a whole struct. For a
 * struct, SwapFields marshals it into a pinned byte array and SwapIn walks its fields by
 * reflection, recursing into nested structs. Reverse flips each field's bytes in place, and the
 * array is then marshalled back into a new struct. A per-byte done array is shared across the
 * whole walk, so fields that overlap in an explicit layout are not flipped back.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Pridaren.Pipelines
{
    /// <summary>Byte order swapping of values and of whole structs, for the other platform's order.</summary>
    public static class Swapper
    {
        /// <summary>
        /// GetBytes gives the machine's own order, so reversing it and reading back yields the
        /// other order on either kind of machine: Swap((short)0x0102) is 0x0201.
        /// </summary>
        public static short Swap(short value) { return BitConverter.ToInt16(Reversed(BitConverter.GetBytes(value)), 0); }
        public static ushort Swap(ushort value) { return BitConverter.ToUInt16(Reversed(BitConverter.GetBytes(value)), 0); }
        public static int Swap(int value) { return BitConverter.ToInt32(Reversed(BitConverter.GetBytes(value)), 0); }
        public static uint Swap(uint value) { return BitConverter.ToUInt32(Reversed(BitConverter.GetBytes(value)), 0); }
        public static long Swap(long value) { return BitConverter.ToInt64(Reversed(BitConverter.GetBytes(value)), 0); }
        public static ulong Swap(ulong value) { return BitConverter.ToUInt64(Reversed(BitConverter.GetBytes(value)), 0); }
        public static float Swap(float value) { return BitConverter.ToSingle(Reversed(BitConverter.GetBytes(value)), 0); }
        public static double Swap(double value) { return BitConverter.ToDouble(Reversed(BitConverter.GetBytes(value)), 0); }

        /// <summary>
        /// A copy of the struct with every field of two bytes or more, in nested structs and fixed
        /// buffers too, in the other byte order. Where fields overlap, the bytes are swapped once.
        /// </summary>
        public static ValueType SwapFields(ValueType value)
        {
            var type = value.GetType();
            var bytes = new byte[Marshal.SizeOf(type)];
            // Pinning keeps the array's address fixed while StructureToPtr and PtrToStructure use
            // it; finally frees the handle even if marshalling throws.
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false);
                // One flag per byte of the marshalled struct, set by Reverse.
                SwapIn(type, bytes, 0, new bool[bytes.Length]);
                return (ValueType)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), type);
            }
            finally
            {
                handle.Free();
            }
        }

        static void SwapIn(Type type, byte[] bytes, int at, bool[] done)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // OffsetOf is relative to the containing struct, so a nested struct's start is
                // added.
                var offset = at + (int)Marshal.OffsetOf(type, field.Name);
                var fixedBuffer = field.GetCustomAttribute<FixedBufferAttribute>();
                // Enums are swapped as their underlying integer type; reference fields match no
                // branch and stay as they are.
                var fieldType = field.FieldType.IsEnum ? Enum.GetUnderlyingType(field.FieldType) : field.FieldType;
                if (fixedBuffer != null)
                {
                    var size = Marshal.SizeOf(fixedBuffer.ElementType);
                    // Each element is reversed on its own: a fixed buffer of four ints gives four
                    // 4-byte reversals at offsets 0, 4, 8 and 12.
                    for (var i = 0; i < fixedBuffer.Length; i++) Reverse(bytes, offset + i * size, size, done);
                }
                else if (fieldType.IsPrimitive)
                    Reverse(bytes, offset, Marshal.SizeOf(fieldType), done);
                else if (fieldType.IsValueType)
                    SwapIn(fieldType, bytes, offset, done);
            }
        }

        static void Reverse(byte[] bytes, int at, int size, bool[] done)
        {
            // Single bytes need no swap, and a field whose first byte was already flipped by an
            // overlapping field is skipped.
            if (size < 2 || done[at]) return;
            Array.Reverse(bytes, at, size);
            for (var i = 0; i < size; i++) done[at + i] = true;
        }

        static byte[] Reversed(byte[] bytes)
        {
            // Reverses in place and returns the same array, so a fresh GetBytes result can go
            // straight to the reader.
            Array.Reverse(bytes);
            return bytes;
        }
    }
}
