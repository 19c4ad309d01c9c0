using Tao.OpenGl;

namespace Pridaren.Graphics.OpenGL
{
    /// <summary>Registers the OpenGL handlers of the render mode flags on a guardian.</summary>
    public static class RenderStateGuardianUtils
    {
        public static void InitRenderStateGuardian(RenderStateGuardian guardian)
        {
            guardian.RegisterRenderStateHandler(RenderMode.Lit, (on, s) => Enable(Gl.GL_LIGHTING, on));
            guardian.RegisterRenderStateHandler(RenderMode.CullBackFace, (on, s) => Enable(Gl.GL_CULL_FACE, on));
            guardian.RegisterRenderStateHandler(RenderMode.Alpha, (on, s) => Enable(Gl.GL_BLEND, on));
            guardian.RegisterRenderStateHandler(RenderMode.DisableZBuffer, (on, s) => Enable(Gl.GL_DEPTH_TEST, !on));
        }

        private static void Enable(int cap, bool on)
        {
            if (on)
                Gl.glEnable(cap);
            else
                Gl.glDisable(cap);
        }
    }
}
