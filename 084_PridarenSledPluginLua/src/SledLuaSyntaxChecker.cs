using System;
using System.Collections.Generic;
using System.IO;
using MoonSharp.Interpreter;
using Pridaren.Sled.Shared;
using Pridaren.Sled.Util;
using Pridaren.Utilities;

namespace Pridaren.Sled.Plugin.Lua
{
    /// <summary>
    /// Compiles every Lua file of the project (without running it) and writes each syntax
    /// error, with its file and line, to the output; Errors keeps them.
    /// </summary>
    class SledLuaSyntaxChecker : IDisposable
    {
        public SledLuaSyntaxChecker(SledLuaVersion luaVersion, IList<ISledProjectFilesFileType> files, bool bVerbose)
        {
            Errors = new List<string>();
            foreach (ISledProjectFilesFileType file in files)
            {
                string path = SledUtil.GetAbsolutePath(file.Path, SledShared.AssetDirectory);
                if (Path.GetExtension(path).ToLower() != ".lua" || !File.Exists(path))
                    continue;
                try
                {
                    new Script(CoreModules.None).LoadString(File.ReadAllText(path), null, file.Path);
                }
                catch (SyntaxErrorException ex)
                {
                    Errors.Add(ex.DecoratedMessage);
                    OutDevice.OutLine(MessageType.Error, "Lua Syntax Checker: " + ex.DecoratedMessage);
                }
            }
            if (bVerbose)
                OutDevice.OutLine(MessageType.Info, "Lua Syntax Checker: " + Errors.Count + " error(s) in " + files.Count + " file(s)");
        }

        public IList<string> Errors { get; private set; }

        public void Dispose()
        {
        }
    }

    /// <summary>What the plug-in reads out of a Lua document.</summary>
    static class SledLuaDocument
    {
        private static readonly System.Text.RegularExpressions.Regex s_function =
            new System.Text.RegularExpressions.Regex(@"^\s*(local\s+)?function\s+([\w.:]+)\s*\(|^\s*(local\s+)?([\w.]+)\s*=\s*function\s*\(");

        /// <summary>The functions the document defines, by name and line, in order.</summary>
        public static IList<ISledFunction> ParseFunctions(SledDocument document)
        {
            List<ISledFunction> functions = new List<ISledFunction>();
            string[] lines = document.Editor.Text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                System.Text.RegularExpressions.Match match = s_function.Match(lines[i]);
                if (match.Success)
                    functions.Add(new SledFunction(match.Groups[2].Success ? match.Groups[2].Value : match.Groups[4].Value, i + 1));
            }
            return functions;
        }
    }
}
