/*
 * Builds and manages one OpenGL program from a vertex and a fragment shader whose source text is
 * read from resources embedded in the executing assembly. Create compiles both shaders, links them
 * and leaves the program bound, while Activate rebinds it later and GetUniformLocation queries it.
 * Destroy detaches and deletes all three GL objects and zeroes the handles, so IsValid turns false
 * again, since it checks only the program handle. Every GL call here needs a current context, and
 * the handles stay 0 until Create runs.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;

using Home.Model.Load;

namespace MdlViewer
{
    public class Shader
    {
        /// <summary>
        /// The constructor only stores the resource paths; no GL work happens until Create.
        /// </summary>
        public Shader (string vpPathname, string fpPathname)
        {
            m_vpPathname = vpPathname;
            m_fpPathname = fpPathname;
            m_vp = 0;
            m_fp = 0;
            m_p = 0;
        }

        ~Shader ()
        {
        }

        public bool IsValid ()
        {
            return (m_p != 0);
        }

        public void Destroy ()
        {
            GL.DetachShader (m_p, m_vp);
            GL.DetachShader (m_p, m_fp);
            GL.DeleteShader (m_vp);
            GL.DeleteShader (m_fp);
            GL.DeleteProgram (m_p);
            m_vp = m_fp = m_p = 0;
        }

        public void Create ()
        {
            string vpText = "";
            vpText = Home.Core.Embedded.EmbeddedHelper.ReadEmbeddedContents (System.Reflection.Assembly.GetExecutingAssembly (), m_vpPathname);

            string fpText = "";
            fpText = Home.Core.Embedded.EmbeddedHelper.ReadEmbeddedContents (System.Reflection.Assembly.GetExecutingAssembly (), m_fpPathname);

            m_vp = GL.CreateShader (ShaderType.VertexShader);
            GL.ShaderSource (m_vp, vpText);
            GL.CompileShader (m_vp);

            m_fp = GL.CreateShader (ShaderType.FragmentShader);
            GL.ShaderSource (m_fp, fpText);
            GL.CompileShader (m_fp);

            m_p = GL.CreateProgram ();
            GL.AttachShader (m_p, m_vp);
            GL.AttachShader (m_p, m_fp);

            GL.LinkProgram (m_p);
            GL.UseProgram (m_p);
            GL.GetProgramInfoLog (m_p);
        }

        public void Activate ()
        {
            GL.UseProgram (m_p);
        }

        public int GetUniformLocation (string name)
        {
            return GL.GetUniformLocation (m_p, name);
        }

        private string m_vpPathname;
        private string m_fpPathname;
        private int m_vp;
        private int m_fp;
        private int m_p;
    }
}
