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
            m_engine.Execute(Utf8Codec, m_engine.CreateScope());
        }

        /// <summary>
        /// The package ships no standard library, whose encodings module finds the codecs of text
        /// files: this registers UTF-8 so that open('x.py').read() reads a script.
        /// </summary>
        private const string Utf8Codec = @"
import _codecs
class Utf8Decoder(object):
    def __init__(self, errors='strict'): self.errors, self.pending = errors, b''
    def decode(self, data, final=False):
        text, used = _codecs.utf_8_decode(self.pending + data, self.errors, final)
        self.pending = (self.pending + data)[used:]
        return text
    def reset(self): self.pending = b''
    def getstate(self): return (self.pending, 0)
    def setstate(self, state): self.pending = state[0]
class Utf8Encoder(object):
    def __init__(self, errors='strict'): self.errors = errors
    def encode(self, text, final=False): return _codecs.utf_8_encode(text, self.errors)[0]
    def reset(self): pass
class Utf8(tuple):
    name = 'utf-8'
    incrementaldecoder, incrementalencoder = Utf8Decoder, Utf8Encoder
    def __new__(cls): return tuple.__new__(cls, (_codecs.utf_8_encode, _codecs.utf_8_decode, None, None))
_codecs.register(lambda name: Utf8() if name.replace('-', '_').lower() in ('utf_8', 'utf8') else None)
";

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
        /// Errors in the script are printed, not thrown, each ending its line.
        /// </summary>
        private void Run(ScriptSource source, ScriptScope scope)
        {
            try
            {
                source.Execute(scope);
            }
            catch (Exception ex)
            {
                PrintError(m_engine.GetService<ExceptionOperations>().FormatException(ex) + Environment.NewLine);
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
