using System;
using System.Collections.Generic;
using System.Text;
using MdlViewer;

namespace Home.Model.Load
{
    /// <summary>
    /// The loader the model view (036) calls: reads a model through ModelData.Load and reports why it failed.
    /// </summary>
    public static class LoadModelMdl
    {
        public static ModelData Load(string pathname, out string error)
        {
            error = null;
            try
            {
                ModelData data = ModelData.Load(pathname);
                if (data == null)
                    error = "Not a model file: " + pathname;
                return data;
            }
            catch (Exception e)
            {
                error = e.Message;
                return null;
            }
        }
    }

    public static class ModelDataUtils
    {
        /// <summary>
        /// The file tag as text: printable bytes as letters, the others as numbers ("HM1.2").
        /// </summary>
        public static string MakeTagString(byte[] tag)
        {
            var sb = new StringBuilder();
            foreach (byte b in tag ?? new byte[0])
            {
                if (b >= 32 && b < 127)
                    sb.Append((char)b);
                else
                    sb.Append(sb.Length > 0 && char.IsDigit(sb[sb.Length - 1]) ? "." : "").Append(b);
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Names of hashed strings (hash to name), shared by the loaded models.
    /// </summary>
    public class HashMap : Dictionary<uint, string>
    {
    }
}
