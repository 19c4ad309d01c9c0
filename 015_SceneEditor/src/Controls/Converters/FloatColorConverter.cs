/*
 * Converts colours between System.Drawing.Color, float arrays with components in 0..1, and text,
 * for use as a TypeConverter. ConvertFrom produces float arrays: from a Color in A,R,G,B order, or
 * from comma-separated text that is parsed and clamped. ConvertTo rebuilds a Color from such an
 * array or from space-separated text, or joins an array into comma-separated text. Any other
 * combination goes to the base TypeConverter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace SceneEditor.Controls.Converters
{
    public class FloatColorConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
        {
            if (srcType == typeof(string) || srcType == typeof(Color) || srcType == typeof(float[]))
            {
                return true;
            }

            return false;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
        {
            if (destType == typeof(string) || destType == typeof(Color) || destType == typeof(float[]))
            {
                return true;
            }

            return false;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null)
            {
                return null;
            }

            if (value is float[])
            {
                return value;
            }

            if (value is string)
            {
                // For example, "0.5,,2" gives {0.5, 1.0}: empty entries are dropped, each token is
                // parsed with Convert.ToSingle in the current culture, and each value is then
                // clamped to 0..1. The number of components is not checked, so the array is as
                // long as the text's token list.
                string[] splitResult = ((string)value).Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                // Convert to floats
                List<float> floatList = new List<string>(splitResult).ConvertAll<float>(new Converter<string, float>(Convert.ToSingle));
                float[] colourData = floatList.ToArray();

                // Do some basic clamping
                for (int i = 0; i < colourData.Length; ++i)
                {
                    colourData[i] = Math.Min(colourData[i], 1.0f);
                    colourData[i] = Math.Max(colourData[i], 0.0f);
                }

                return colourData;
            }

            if (value is Color)
            {
                Color colour = (Color)value;
                // Allocate 4 as we must support ARGB function.
                float[] floats = new float[4];
                // The A,R,G,B order matches the four-element branch of ConvertTo, which passes
                // element 0 as alpha; for example, opaque red becomes {1, 1, 0, 0}.
                floats[0] = colour.A / 255.0f;
                floats[1] = colour.R / 255.0f;
                floats[2] = colour.G / 255.0f;
                floats[3] = colour.B / 255.0f;
                return floats;
            }

            return base.ConvertFrom(context, culture, value);
        }

        private int RgbFloatToInt(float rgbValue)
        {
            // This truncates rather than rounds, so 0.5 becomes 127. There is no clamping, so
            // callers must pass values already within 0..1 for Color.FromArgb to accept the
            // result.
            return (int)(rgbValue * 255.0);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            if (value == null)
            {
                return null;
            }

            if (value is Color)
            {
                return value;
            }

            if (value is float[] && destType == typeof(Color))
            {
                float[] converted = (float[])value;
                if (converted.Length >= 4)
                {
                    // With four or more elements, the first four are taken as A,R,G,B and any
                    // extra elements are ignored.
                    return Color.FromArgb(RgbFloatToInt(converted[0]), RgbFloatToInt(converted[1]), RgbFloatToInt(converted[2]), RgbFloatToInt(converted[3]));
                }
                else if (converted.Length >= 3)
                {
                    // With exactly three elements they are read as R,G,B, and the three-argument
                    // FromArgb makes the colour opaque.
                    return Color.FromArgb(RgbFloatToInt(converted[0]), RgbFloatToInt(converted[1]), RgbFloatToInt(converted[2]));
                }
                else
                {
                    // Handle ARGB
                    float[] argb = new float[4] { 1.0f, 1.0f, 1.0f, 1.0f };
                    // With fewer than three elements, channels are filled starting at red, while
                    // alpha and any missing channels stay at 1.0; for example, {0.2} gives A255,
                    // R51, G255, B255.
                    for (int i = 0; i < converted.Length; ++i)
                    {
                        argb[i + 1] = converted[i];
                    }
                    return Color.FromArgb(RgbFloatToInt(argb[0]), RgbFloatToInt(argb[1]), RgbFloatToInt(argb[2]), RgbFloatToInt(argb[3]));
                }
            }

            if (value is float[] && destType == typeof(string))
            {
                List<string> strings = new List<float>(value as float[]).ConvertAll<string>(new Converter<float, string>(Convert.ToString));
                // Each float is converted to text and joined with a comma and a space, so {1, 0.5}
                // becomes "1, 0.5".
                return string.Join(", ", strings.ToArray());
            }

            if (value is string && destType == typeof(Color))
            {
                try
                {
                    // This text is split on spaces, unlike the comma-separated text that
                    // ConvertFrom reads. Each token is scaled by 255, truncated and clamped to
                    // 0..255.
                    string[] values = value.ToString().Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                    if (values.Length == 4)
                    {
                        int[] args = new int[4];
                        for (int i = 0; i < 4; ++i)
                        {
                            args[i] = (int)(float.Parse(values[i]) * 255.0);
                            args[i] = Math.Min(args[i], 255);
                            args[i] = Math.Max(args[i], 0);
                        }

                        return Color.FromArgb(args[0], args[1], args[2], args[3]);
                    }
                    else if (values.Length == 3)
                    {
                        int[] args = new int[3];
                        for (int i = 0; i < 3; ++i)
                        {
                            args[i] = (int)(float.Parse(values[i]) * 255.0);
                            args[i] = Math.Min(args[i], 255);
                            args[i] = Math.Max(args[i], 0);
                        }

                        return Color.FromArgb(args[0], args[1], args[2]);
                    }
                    else
                    {
                        // Only support the RGBA variation
                        int[] argb = new int[] { 1, 0, 0, 0 };
                        // This branch takes zero, one, two, or five or more tokens, reads at most
                        // the first three as R,G,B, and leaves the rest at 0. Alpha stays at 1 out
                        // of 255, so "1" gives A1, R255, G0, B0.
                        for (int i = 0; i < values.Length && i < 3; ++i)
                        {
                            argb[i + 1] = (int)(float.Parse(values[i]) * 255.0);
                            argb[i + 1] = Math.Min(argb[i + 1], 255);
                            argb[i + 1] = Math.Max(argb[i + 1], 0);
                        }
                        return Color.FromArgb(argb[0], argb[1], argb[2], argb[3]);
                    }
                }
                catch (FormatException)
                {
                    // Only a parse failure is turned into null; other exceptions propagate to the
                    // caller.
                    return null;
                }
            }

            return base.ConvertTo(context, culture, value, destType);
        }
    }
}
