// Stands in for the application framework's Python service (Sce.Atf.Applications.BasicPythonService):
// the members this project's script console calls, handing on to the IronPython package. A subclass
// says where text goes (Print, PrintError, PrintMessage); the engine's output comes there through
// m_stream.
using System;
using System.IO;
using System.Reflection;
using System.Text;
using IronPython.Hosting;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;

namespace Sce.Atf.Applications
{
    public abstract class BasicPythonService
    {
        protected readonly Stream m_stream;
        private readonly ScriptEngine m_engine;
        private readonly ScriptScope m_scope;

        protected BasicPythonService()
        {
            m_engine = Python.CreateEngine();
            m_scope = m_engine.CreateScope();
            m_stream = new PrintStream(text => Print(text));
            m_engine.Runtime.IO.SetOutput(m_stream, Encoding.UTF8);
            m_engine.Runtime.IO.SetErrorOutput(new PrintStream(text => PrintError(text)), Encoding.UTF8);
        }

        public abstract void Print(string message);
        public abstract void PrintError(string message);
        public abstract void PrintMessage(string message);
        public abstract void Clear();
        public abstract void Focus();

        /// <summary>
        /// Called for "help", "help()" or "help(name)" with the name, or "" for none.
        /// </summary>
        public abstract void ProcessHelpCommand(string command);

        /// <summary>
        /// Lets scripts import the assembly's namespaces.
        /// </summary>
        public void LoadAssembly(Assembly assembly)
        {
            m_engine.Runtime.LoadAssembly(assembly);
        }

        /// <summary>
        /// Makes the type known by its name to the commands and to files run in the console's scope.
        /// </summary>
        public void ImportType(string typeNamespace, string typeName)
        {
            Execute(string.Format("from {0} import {1}", typeNamespace, typeName), SourceCodeKind.Statements, m_scope);
        }

        /// <summary>
        /// Runs one line as at an interactive prompt: the value of an expression is printed.
        /// </summary>
        public void ProcessCommand(string command)
        {
            string text = command.Trim();
            if (text == "help" || text.StartsWith("help(") && text.EndsWith(")"))
                ProcessHelpCommand(text.Substring(4).Trim('(', ')', ' '));
            else
                Execute(command, SourceCodeKind.InteractiveCode, m_scope);
        }

        /// <summary>
        /// Runs a script file, in the console's scope (with the imported types) or in a new one.
        /// </summary>
        public void RunFile(string path, bool newScope)
        {
            ScriptScope scope = newScope ? m_engine.CreateScope() : m_scope;
            scope.SetVariable("__file__", path);
            Run(m_engine.CreateScriptSourceFromFile(path), scope);
        }

        private void Execute(string code, SourceCodeKind kind, ScriptScope scope)
        {
            Run(m_engine.CreateScriptSourceFromString(code, kind), scope);
        }

        /// <summary>
        /// Errors in the script are printed, not thrown.
        /// </summary>
        private void Run(ScriptSource source, ScriptScope scope)
        {
            try
            {
                source.Execute(scope);
            }
            catch (Exception ex)
            {
                PrintError(m_engine.GetService<ExceptionOperations>().FormatException(ex));
            }
        }

        /// <summary>
        /// Hands each write, as text, to a print method.
        /// </summary>
        private class PrintStream : Stream
        {
            private readonly Action<string> m_print;

            public PrintStream(Action<string> print)
            {
                m_print = print;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                m_print(Encoding.UTF8.GetString(buffer, offset, count));
            }

            public override bool CanRead { get { return false; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return true; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
        }
    }
}
