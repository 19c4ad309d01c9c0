/*
 * Hosts an OpenTK GL control that loads a model file through LoadModelMdl, turns each element that
 * has vertices into a RenderMesh, and draws the meshes under an orbit camera driven by the mouse.
 * Loading runs DisplayData, then ClearContent, then RefreshContent, which also fits the camera to
 * the scene's bounding sphere and writes statistics into the static Settings object shared with
 * the rest of the program. Drawing is lazy: InvalidateView marks the view dirty and queues a
 * paint, and OnPaint rebuilds the frame only while that flag is set, uploading camera and light
 * uniforms to both shaders before drawing. Application.Idle steps particle physics and skeleton
 * animation and keeps requesting frames, and TakeScreenshot renders one frame at a requested size
 * and reads it back before any buffer swap.
 */
using Home.Editors.Viewer.Views;
using Home.Editors.Viewer.Views._3DModel;
using Home.Model.Load;
using Home.Object;
using Newtonsoft.Json;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace MdlViewer
{
    /// <summary>
    /// Most working state lives in static Settings fields assigned in the constructor, so creating
    /// a second GLView repoints Settings.glView and replaces the shared physics, texture manager
    /// and hash map.
    /// </summary>
    public class GLView : GLControl, IDisplay
    {
        /// <summary>
        /// Raised at the end of TakeScreenshot with the same Bitmap object the method returns, so a
        /// handler and the caller share one image.
        /// </summary>
        public event SaveEvent SaveScreenshot;

        /// <summary>
        /// Viewport size used by OnPaint; OnResize keeps it equal to the control's Width and
        /// Height, but TakeScreenshot swaps in the requested size for one frame and then restores
        /// it.
        /// </summary>
        private int W;
        private int H;

        /// <summary>
        /// Set by InvalidateView and cleared at the end of a full OnPaint; while false, OnPaint
        /// skips all drawing and only swaps buffers.
        /// </summary>
        private bool m_viewDirty;
        /// <summary>
        /// True only during TakeScreenshot's own OnPaint call, so the frame stays in the back
        /// buffer for ReadPixels.
        /// </summary>
        private bool m_takingScreenshot;

        private float m_time;

        /// <summary>
        /// Orbit camera in radians: azimuth about the Y axis and elevation above the XZ plane, with
        /// the eye placed m_cameraDist from m_cameraFocus along that direction.
        /// </summary>
        private float m_cameraAzim;
        private float m_cameraElev;
        private float m_cameraDist;
        private Vector3 m_cameraFocus;

        /// <summary>
        /// Pointer position from the previous move event, stored on every move so drag deltas start
        /// from the last hover point.
        /// </summary>
        private int m_lastMouseX;
        private int m_lastMouseY;

        /// <summary>
        /// Union of the local bounds of the meshes built by RefreshContent; its bounding sphere
        /// sets the fitted camera distance and the depth range of every frame.
        /// </summary>
        private BoxBound m_sceneBound;

        /// <summary>
        /// Meshes built by RefreshContent and disposed by ClearContent; within each draw pass they
        /// are drawn in list order.
        /// </summary>
        private List<RenderMesh> m_elements;
        private List<BoxBound> m_debugBounds;

        private Shader m_shader;
        private Shader m_glassShader;
        /// <summary>
        /// Fallback textures bound when a material slot is empty or overridden; only LoadShaders
        /// fills them, so they stay zero until it runs.
        /// </summary>
        private uint m_blueTexture;
        private uint m_whiteTexture;
        private uint m_grayTexture;
        private uint m_blackTexture;
        private uint m_envTexture;

        /// <summary>
        /// Sets the static Settings links and fresh shared helpers before any model loads. Create
        /// is not called on the two Shader objects here; OnPaint calls it once a handle exists.
        /// </summary>
        public GLView()
        {
            Material.Initialize();

            Settings.glView = this;
            // The stand-alone program (060) has no object manager; its materials find textures themselves.
            Settings.TexFolderBase = ObjectManager.ResourceRoot != null ? ObjectManager.BuildFolder : "";
            ModelData.hashMap = new HashMap();
            Settings.m_particlePhysics = new ParticlePhysics();
            Settings.m_textureManager = new TextureManager();

            this.m_viewDirty = true;
            this.m_time = 0.0f;
            this.m_cameraAzim = 0.01f;
            this.m_cameraElev = 0.5f;
            this.m_cameraDist = 1.0f;
            this.m_cameraFocus = new Vector3(0.0f, 0.0f, 0.0f);
            this.m_elements = new List<RenderMesh>();
            this.m_debugBounds = new List<BoxBound>();

            m_shader = new Shader(
                            "Home.Editors.Viewer.Views._3DModel.shaders.vp.glsl",
                            "Home.Editors.Viewer.Views._3DModel.shaders.fp.glsl");
            m_glassShader = new Shader(
                                "Home.Editors.Viewer.Views._3DModel.shaders.vp.glsl",
                                "Home.Editors.Viewer.Views._3DModel.shaders.fp_glass.glsl");

            // HandleIdleTime then runs whenever the application goes idle.
            Application.Idle += this.HandleIdleTime;
        }

        /// <summary>
        /// Copies a saved camera into the orbit fields without requesting a redraw; the new view
        /// shows at the next InvalidateView, which HandleIdleTime issues while
        /// Settings.m_particlePhysics is set and the mouse is not captured.
        /// </summary>
        public void SetView(ViewPortState state)
        {
            this.m_cameraAzim = state.State.Azimuth;
            this.m_cameraElev = state.State.Elevation;
            this.m_cameraDist = state.State.Distance;
            this.m_cameraFocus = new Vector3(
                    state.State.Focus.X, state.State.Focus.Y, state.State.Focus.Z);
        }

        private void PrintView()
        {
        }

        /// <summary>
        /// Captures the current camera as a named ViewPortState and returns it as JSON; the fields
        /// written are the ones SetView reads, so a deserialized state can be passed back to
        /// SetView.
        /// </summary>
        public string GetState(string name)
        {
            var state = new ViewPortState();
            state.Name = name;
            state.State.Azimuth = m_cameraAzim;
            state.State.Elevation = m_cameraElev;
            state.State.Distance = m_cameraDist;
            state.State.Focus = new Home.Editors.Viewer.Views._3DModel.Vector();
            state.State.Focus.X = m_cameraFocus.X;
            state.State.Focus.Y = m_cameraFocus.Y;
            state.State.Focus.Z = m_cameraFocus.Z;

            return JsonConvert.SerializeObject(state);
        }

        /// <summary>
        /// Renders one frame at the requested size and copies it into a new 24-bit Bitmap. The
        /// order matters: W and H are swapped in first so OnPaint sets that viewport,
        /// InvalidateView forces a full redraw, and m_takingScreenshot keeps OnPaint from swapping
        /// before ReadPixels.
        /// </summary>
        public Bitmap TakeScreenshot(Size size)
        {
            int oldW = W;
            int oldH = H;

            W = size.Width;
            H = size.Height;

            InvalidateView();
            m_takingScreenshot = true;
            OnPaint(null);
            m_takingScreenshot = false;

            Bitmap bmp = new Bitmap(size.Width, size.Height);
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, size.Width, size.Height);
            BitmapData bmpData = bmp.LockBits(rect, ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            // Bgr with UnsignedByte matches Format24bppRgb, which GDI+ stores as blue, green, red
            // bytes. This reads the back buffer, which holds the frame just drawn: OnPaint does not
            // swap it for a screenshot (after a swap its contents are undefined, black on Mesa).
            GL.ReadPixels(0, 0, size.Width, size.Height, OpenTK.Graphics.OpenGL.PixelFormat.Bgr, PixelType.UnsignedByte, bmpData.Scan0);
            bmp.UnlockBits(bmpData);
            // OpenGL returns rows bottom-up while Bitmap rows run top-down; a 180-degree rotation
            // followed by a horizontal flip amounts to a vertical flip.
            bmp.RotateFlip(RotateFlipType.Rotate180FlipX);

            // W and H are restored without requesting a redraw, so the viewport returns to the
            // control size at the next dirty paint.
            W = oldW;
            H = oldH;
            SaveScreenshot?.Invoke(this, bmp);
            return bmp;
        }

        /// <summary>
        /// Advances particles one step, plays the skeleton animation and invalidates so the next
        /// paint redraws. All of it depends on Settings.m_particlePhysics being non-null; while the
        /// mouse is captured, redraws are left to OnMouseMove.
        /// </summary>
        private void HandleIdleTime(object sender, EventArgs e)
        {
            if (Settings.m_particlePhysics != null)
            {
                Settings.m_particlePhysics.TimeStep();
                if (Settings.m_skeletonData != null)
                {
                    Settings.m_skeletonData.SimpleAnim();
                }
                if (!Capture)
                {
                    InvalidateView();
                }
            }
        }

        /// <summary>
        /// Shows the model file at this path: the path every later load and texture lookup reads.
        /// </summary>
        public void DisplayData(string pathname)
        {
            Settings.m_curPathname = pathname;
            DisplayData();
        }

        /// <summary>
        /// Reloads the file at Settings.m_curPathname. When the control is hidden nothing is loaded
        /// and Settings.m_modelData keeps its previous value.
        /// </summary>
        public void DisplayData()
        {
            // Only load graphics when the control is visible.
            if (this.Visible)
            {
                // Meshes are disposed before loading because RefreshContent appends to m_elements
                // instead of replacing it.
                ClearContent();

                string dummy;
                // The out string is discarded; a null result is handled by RefreshContent, which
                // then records only the file size.
                Settings.m_modelData = LoadModelMdl.Load(Settings.m_curPathname, out dummy);

                RefreshContent();
            }
        }

        /// <summary>
        /// Becoming visible rebuilds meshes from the model data already in Settings, without
        /// reading the file again.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            // Only load graphics when the control is visible.
            if (this.Visible)
            {
                ClearContent();
                RefreshContent();
            }

            base.OnVisibleChanged(e);
        }

        private void InitializeGLState()
        {
            GL.Enable(EnableCap.Texture2D);
            GL.Enable(EnableCap.DepthTest);
        }

        /// <summary>
        /// Reskins every mesh with the current skeleton, but only when skeleton data exists and
        /// Settings.doSkinning is on; it does not request a redraw.
        /// </summary>
        public void UpdateMeshes()
        {
            if (Settings.m_skeletonData != null && Settings.doSkinning)
            {
                foreach (RenderMesh mesh in m_elements)
                {
                    mesh.ApplySkinning(Settings.m_skeletonData);
                }
            }
        }

        /// <summary>
        /// Disposes each mesh before emptying the list; m_sceneBound, the statistics and the camera
        /// are left as they were.
        /// </summary>
        public void ClearContent()
        {
            foreach (RenderMesh element in m_elements)
            {
                element.Dispose();
            }
            m_elements.Clear();
        }

        /// <summary>
        /// Builds render meshes from Settings.m_modelData, records statistics and fits the camera.
        /// It appends to m_elements, so callers run ClearContent first. With an existing file but
        /// no model data, all statistics except file size are zeroed and the camera is reset to the
        /// origin at distance 1.
        /// </summary>
        public void RefreshContent()
        {
            ModelData ast = Settings.m_modelData;
            // A missing file (or no path yet) clears the meshes and returns before any statistics or
            // camera values are touched.
            if (!File.Exists(Settings.m_curPathname))
            {
                ClearContent();
                return;
            }
            FileInfo fileinfo = new FileInfo(Settings.m_curPathname);

            if (ast == null)
            {
                Settings.fileSize = (int)fileinfo.Length;
                Settings.modelVersion = "";
                Settings.numMeshes = 0;
                Settings.numMaterials = 0;
                Settings.numTriangles = 0;
                Settings.numVertices = 0;

                m_cameraFocus.X = m_cameraFocus.Y = m_cameraFocus.Z = 0.0f;
                m_cameraDist = 1.0f;
            }
            else
            {
                Settings.fileSize = (int)fileinfo.Length;
                Settings.modelVersion = ModelDataUtils.MakeTagString(ast.tag);
                Settings.numMeshes = ast.elements.Length;
                Settings.numMaterials = ast.materials.Length;
                Settings.numTriangles = 0;
                Settings.numVertices = 0;

                // The bound is reset here and grown by each created mesh through CalcLocalBound,
                // so elements without vertices add nothing to it.
                m_sceneBound.Reset();
                for (int i = 0; i < ast.elements.Length; i++)
                {
                    if (ast.elements[i].numVertices > 0)
                    {
                        int materialIndex;
                        // Picks the first material whose instance hash equals the element's
                        // material hash; when several match, the earliest wins.
                        for (materialIndex = 0; materialIndex < ast.materials.Length; materialIndex++)
                        {
                            if (ast.materials[materialIndex].materialInstanceHash == ast.elements[i].materialHash)
                            {
                                break;
                            }
                        }

                        RenderMesh mesh = RenderMesh.Create(ast.elements[i], ast.materials[materialIndex]);
                        mesh.CalcLocalBound(ref m_sceneBound);

                        m_elements.Add(mesh);
                        // Each element adds its index count minus two, the triangle count of a
                        // strip with that many indices: 6 indices count as 4 triangles.
                        Settings.numTriangles += ast.elements[i].indices.Length - 2;
                        Settings.numVertices += (int)ast.elements[i].numVertices;
                    }
                }

                float x, y, z, size;
                m_sceneBound.CalcBoundSphere(out x, out y, out z, out size);

                // Half the field of view in degrees; when the control is taller than wide it is
                // scaled by width over height so the sphere also fits the narrower horizontal
                // extent.
                float cameraDist = 0.5f * Settings.CameraFov;
                if (Height > Width)
                {
                    cameraDist *= Width / (float)Height;
                }
                m_cameraFocus.X = x;
                m_cameraFocus.Y = y;
                m_cameraFocus.Z = z;
                // Distance at which a sphere of that radius fills the half-angle: with CameraFov
                // 60 the half-angle is 30 degrees, its sine 0.5, so the eye sits two radii from
                // the centre; on a 400×800 control the angle drops to 15 degrees and the distance
                // grows to about 3.86 radii.
                m_cameraDist = size / (float)Math.Sin(((Math.PI / 180.0f)) * cameraDist);
            }

            InvalidateView();
        }

        /// <summary>
        /// Keeps W and H in step with the control; the viewport call needs a GL context, so it
        /// waits until the handle exists, and OnPaint sets the viewport again on each full draw.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            this.W = this.Width;
            this.H = this.Height;

            if (this.IsHandleCreated)
            {
                GL.Viewport(0, 0, W, H);
                InvalidateView();
            }
        }

        /// <summary>
        /// Draws only while m_viewDirty is set and a handle exists. Order within a frame: create
        /// shaders if needed, upload per-frame uniforms to both programs, clear, draw opaque
        /// meshes, then semi-transparent ones, then overlays with depth writes off.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.DesignMode)
            {
                return;
            }

            if (this.IsHandleCreated && this.m_viewDirty)
            {
                // Create shaders if needed.
                if (!m_shader.IsValid()) { m_shader.Create(); }
                // Both programs are built here, not in the constructor, because a GL context is
                // needed; this also rebuilds them after ReloadShaders destroys them.
                if (!m_glassShader.IsValid()) { m_glassShader.Create(); }

                m_time += 0.1f;

                InitializeGLState();

                // Each program is made current before its uniforms are set, since glUniform writes
                // to the program in use; the glass program is left current afterwards.
                m_shader.Activate();
                SetShaderFrameStates(m_shader);

                m_glassShader.Activate();
                SetShaderFrameStates(m_glassShader);

                GL.Viewport(0, 0, W, H);
                if (Settings.lighting)
                {
                    GL.Enable(EnableCap.Lighting);
                }
                else
                {
                    GL.Disable(EnableCap.Lighting);
                    GL.Color4(1.0f, 1.0f, 1.0f, 1.0f);
                }
                if (Settings.wireframe)
                {
                    GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Line);
                }
                else
                {
                    GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Fill);
                }

                GL.ClearColor(Settings.backgroundColour);
                GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

                // Opaque meshes go first and semi-transparent ones second, so blended surfaces
                // land on depth already written by the opaque pass.
                for (int i = 0; i < m_elements.Count; i++)
                {
                    if (m_elements[i] != null)
                    {
                        if (!m_elements[i].IsSemitrans())
                        {
                            m_elements[i].Draw();
                        }
                    }
                }
                for (int i = 0; i < m_elements.Count; i++)
                {
                    if (m_elements[i] != null)
                    {
                        if (m_elements[i].IsSemitrans())
                        {
                            m_elements[i].Draw();
                        }
                    }
                }

                GL.Disable(EnableCap.Lighting);
                GL.Disable(EnableCap.AlphaTest);
                GL.Disable(EnableCap.Blend);

                // Buffers and the 2D texture are unbound so the immediate-mode overlays below
                // start with nothing bound.
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);

                GL.BindTexture(TextureTarget.Texture2D, 0);

                // Overlays are depth-tested against the meshes but write no depth, so particles,
                // skeleton and debug boxes do not hide one another by depth.
                GL.DepthMask(false);
                if (Settings.m_particlePhysics != null)
                {
                    Settings.m_particlePhysics.RenderSelf();
                }
                if (Settings.m_skeletonData != null)
                {
                    Settings.m_skeletonData.RenderSelf();
                }
                GL.Color4(1.0f, 1.0f, 1.0f, 1.0f);

                // Each debug box is drawn as its 12 edges, 24 vertices in pairs: four edges along
                // X, four along Y, then four along Z.
                GL.Begin(BeginMode.Lines);
                foreach (BoxBound bound in m_debugBounds)
                {
                    GL.Vertex3(bound.MinX, bound.MinY, bound.MinZ); GL.Vertex3(bound.MaxX, bound.MinY, bound.MinZ);
                    GL.Vertex3(bound.MinX, bound.MaxY, bound.MinZ); GL.Vertex3(bound.MaxX, bound.MaxY, bound.MinZ);
                    GL.Vertex3(bound.MinX, bound.MaxY, bound.MaxZ); GL.Vertex3(bound.MaxX, bound.MaxY, bound.MaxZ);
                    GL.Vertex3(bound.MinX, bound.MinY, bound.MaxZ); GL.Vertex3(bound.MaxX, bound.MinY, bound.MaxZ);
                    GL.Vertex3(bound.MinX, bound.MinY, bound.MinZ); GL.Vertex3(bound.MinX, bound.MaxY, bound.MinZ);
                    GL.Vertex3(bound.MaxX, bound.MinY, bound.MinZ); GL.Vertex3(bound.MaxX, bound.MaxY, bound.MinZ);
                    GL.Vertex3(bound.MaxX, bound.MinY, bound.MaxZ); GL.Vertex3(bound.MaxX, bound.MaxY, bound.MaxZ);
                    GL.Vertex3(bound.MinX, bound.MinY, bound.MaxZ); GL.Vertex3(bound.MinX, bound.MaxY, bound.MaxZ);
                    GL.Vertex3(bound.MinX, bound.MinY, bound.MinZ); GL.Vertex3(bound.MinX, bound.MinY, bound.MaxZ);
                    GL.Vertex3(bound.MaxX, bound.MinY, bound.MinZ); GL.Vertex3(bound.MaxX, bound.MinY, bound.MaxZ);
                    GL.Vertex3(bound.MaxX, bound.MaxY, bound.MinZ); GL.Vertex3(bound.MaxX, bound.MaxY, bound.MaxZ);
                    GL.Vertex3(bound.MinX, bound.MaxY, bound.MinZ); GL.Vertex3(bound.MinX, bound.MaxY, bound.MaxZ);
                }
                GL.End();

                // Lighting and depth writes are restored here; m_viewDirty is cleared last, so a
                // draw that throws leaves the view dirty for the next paint.
                GL.Enable(EnableCap.Lighting);
                GL.DepthMask(true);
                m_viewDirty = false;
            }

            // The buffers are swapped even when nothing was redrawn, but not under a screenshot,
            // which reads the frame back first.
            if (!m_takingScreenshot)
                this.SwapBuffers();
        }

        /// <summary>
        /// Only destroys both programs and queues a paint; OnPaint recreates them when IsValid
        /// reports them invalid.
        /// </summary>
        public void ReloadShaders()
        {
            m_shader.Destroy();
            m_glassShader.Destroy();
            InvalidateView();
        }

        /// <summary>
        /// Builds both programs and loads the five default textures from fixed paths into the
        /// fallback handles. The two wrap parameters apply to whichever cube-map texture is bound
        /// when they run.
        /// </summary>
        protected void LoadShaders()
        {
            m_shader.Create();
            m_glassShader.Create();

            TextureTarget notUsed;
            TextureLoaders.ImageDDS.LoadFromDisk("/textures/blue.dds", out m_blueTexture, out notUsed);
            TextureLoaders.ImageDDS.LoadFromDisk("/textures/white.dds", out m_whiteTexture, out notUsed);
            TextureLoaders.ImageDDS.LoadFromDisk("/textures/gray.dds", out m_grayTexture, out notUsed);
            TextureLoaders.ImageDDS.LoadFromDisk("/textures/black.dds", out m_blackTexture, out notUsed);
            TextureLoaders.ImageDDS.LoadFromDisk("/textures/env.dds", out m_envTexture, out notUsed);

            GL.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
        }

        /// <summary>
        /// Scales 0–255 channels to 0–1 and multiplies by intensity: Color (255, 128, 0) at
        /// intensity 1 gives (1, 0.502, 0). Alpha is dropped.
        /// </summary>
        protected Vector3 VectorFromColor(Color c, float intensity)
        {
            return new Vector3(
                            c.R / 255.0f,
                            c.G / 255.0f,
                            c.B / 255.0f) * intensity;
        }

        protected Vector3 VectorFromColor(Color c)
        {
            return VectorFromColor(c, 1.0f);
        }

        /// <summary>
        /// Computes camera, projection and light values from the orbit fields and the scene bound,
        /// then uploads them to whichever program is current. A uniform the shader lacks has
        /// location -1 and is skipped, so both programs share this code.
        /// </summary>
        protected void SetShaderFrameStates(Shader shader)
        {
            float x, y, z, size;
            m_sceneBound.CalcBoundSphere(out x, out y, out z, out size);

            // Keeps an empty or tiny scene from producing a zero-depth range.
            if (size < 0.01f) { size = 0.01f; }

            // Unit vector from the focus toward the eye; after negation it points along the view,
            // and the eye sits m_cameraDist from the focus against it.
            Vector3 cameraDir = new Vector3(
                            (float)(Math.Sin(m_cameraAzim) * Math.Cos(m_cameraElev)),
                            (float)(Math.Sin(m_cameraElev)),
                            (float)(Math.Cos(m_cameraAzim) * Math.Cos(m_cameraElev)));
            cameraDir *= -1.0f;
            Vector3 cameraPos = m_cameraFocus - cameraDir * m_cameraDist;

            Vector3 boundSphereCentre = new Vector3(x, y, z);
            // Because cameraDir points away from the eye, closestPoint is the sphere's far side
            // and farthestPoint its near side; the projection call receives them in swapped order,
            // so its near plane is the sphere's near side and its far plane the far side.
            Vector3 closestPoint = boundSphereCentre + cameraDir * size;
            Vector3 farthestPoint = boundSphereCentre - cameraDir * size;
            float nearDist = Vector3.Dot(closestPoint - cameraPos, cameraDir);
            nearDist = Math.Max(0.001f, nearDist);
            float farDist = Vector3.Dot(farthestPoint - cameraPos, cameraDir);
            // Example: radius 1 centred on the focus with the eye 3 away gives nearDist 4 and
            // farDist 2. With the eye inside at 0.5, farDist would be -0.5 and is raised to
            // 1.5/10000 = 0.00015, keeping the near plane positive and the depth ratio at most
            // 10000.
            farDist = Math.Max(farDist, nearDist / 10000.0f);
            farDist = Math.Max(farDist, 0.00001f);

            Matrix4 projMat;
            Matrix4.CreatePerspectiveFieldOfView((Settings.CameraFov * (float)Math.PI / 180.0f),
                                                 Width / (float)Height,
                                                 farDist, nearDist,
                                                 out projMat);

            Matrix4 cameraMatrix = Matrix4.LookAt(
                                            cameraPos,
                                            m_cameraFocus,
                                            new Vector3(0.0f, 1.0f, 0.0f));
            // With OpenTK's row-vector layout, the fourth row of this inverse holds the eye
            // position in world space, used below as light 0's position.
            Matrix4 sceneMatrix = Matrix4.Invert(cameraMatrix);

            Matrix4 worldMatrix = Matrix4.Identity;
            // Under OpenTK's row-vector convention, view times projection applies the view first.
            Matrix4 viewProjection = cameraMatrix * projMat;

            int worldLocation = shader.GetUniformLocation("_world");
            int viewLocation = shader.GetUniformLocation("_view");
            int cameraLocation = shader.GetUniformLocation("_cameraMat");
            int viewProjectLocation = shader.GetUniformLocation("_viewProjection");

            int light0PositionLocation = shader.GetUniformLocation("_light0Position");
            int light1PositionLocation = shader.GetUniformLocation("_light1Position");
            int light2PositionLocation = shader.GetUniformLocation("_light2Position");

            int lighAmbientLocation = shader.GetUniformLocation("_lightAmbient");
            int light0ColourLocation = shader.GetUniformLocation("_light0Colour");
            int light1ColourLocation = shader.GetUniformLocation("_light1Colour");
            int light2ColourLocation = shader.GetUniformLocation("_light2Colour");

            int light0AttenNearLocation = shader.GetUniformLocation("_lightAttenNear");
            int light0AttenFarLocation = shader.GetUniformLocation("_lightAttenFar");

            // Each matrix is uploaded as four row vectors to four consecutive locations starting
            // at the queried one.
            if (worldLocation != -1)
            {
                GL.Uniform4(worldLocation + 0, worldMatrix.Row0);
                GL.Uniform4(worldLocation + 1, worldMatrix.Row1);
                GL.Uniform4(worldLocation + 2, worldMatrix.Row2);
                GL.Uniform4(worldLocation + 3, worldMatrix.Row3);
            }
            if (viewLocation != -1)
            {
                GL.Uniform4(viewLocation + 0, cameraMatrix.Row0);
                GL.Uniform4(viewLocation + 1, cameraMatrix.Row1);
                GL.Uniform4(viewLocation + 2, cameraMatrix.Row2);
                GL.Uniform4(viewLocation + 3, cameraMatrix.Row3);
            }
            if (cameraLocation != -1)
            {
                GL.Uniform4(cameraLocation + 0, sceneMatrix.Row0);
                GL.Uniform4(cameraLocation + 1, sceneMatrix.Row1);
                GL.Uniform4(cameraLocation + 2, sceneMatrix.Row2);
                GL.Uniform4(cameraLocation + 3, sceneMatrix.Row3);
            }
            if (viewProjectLocation != -1)
            {
                GL.Uniform4(viewProjectLocation + 0, viewProjection.Row0);
                GL.Uniform4(viewProjectLocation + 1, viewProjection.Row1);
                GL.Uniform4(viewProjectLocation + 2, viewProjection.Row2);
                GL.Uniform4(viewProjectLocation + 3, viewProjection.Row3);
            }
            if (light0PositionLocation != -1)
            {
                // Light 0 follows the camera, since M41–M43 are the eye position; lights 1 and 2
                // get zero position and colour.
                GL.Uniform3(light0PositionLocation, new Vector3(sceneMatrix.M41, sceneMatrix.M42, sceneMatrix.M43));
            }
            if (light1PositionLocation != -1)
            {
                GL.Uniform3(light1PositionLocation, new Vector3(0.0f, 0.0f, 0.0f));
            }
            if (light2PositionLocation != -1)
            {
                GL.Uniform3(light2PositionLocation, new Vector3(0.0f, 0.0f, 0.0f));
            }

            if (lighAmbientLocation != -1)
            {
                GL.Uniform3(lighAmbientLocation, VectorFromColor(Settings.ambientColour));
            }
            if (light0ColourLocation != -1)
            {
                GL.Uniform3(light0ColourLocation, VectorFromColor(Settings.lightColour));
            }
            if (light1ColourLocation != -1)
            {
                GL.Uniform3(light1ColourLocation, new Vector3(0.0f, 0.0f, 0.0f));
            }
            if (light2ColourLocation != -1)
            {
                GL.Uniform3(light2ColourLocation, new Vector3(0.0f, 0.0f, 0.0f));
            }
            // Attenuation is fixed at 0 and 50 whatever the scene size.
            if (light0AttenNearLocation != -1)
            {
                GL.Uniform1(light0AttenNearLocation, (float)(0.0f));
            }
            if (light0AttenFarLocation != -1)
            {
                GL.Uniform1(light0AttenFarLocation, (float)(50.0f));
            }
        }

        /// <summary>
        /// Makes the glass program current for Glass materials and the standard one otherwise, then
        /// binds the material's textures to units 0–3. A slot value of 0 or the matching Settings
        /// override flag selects the fallback: gray for colour, blue for normal, black for
        /// specular; the environment slot, index 7, has no override and falls back to m_envTexture
        /// as a cube map.
        /// </summary>
        public void SetShaderModelStates(Material material)
        {
            Shader shader = (material.m_type == Material.Type.Glass) ? m_glassShader : m_shader;
            shader.Activate();

            int diffuse1Location = shader.GetUniformLocation("_colourMap1");
            int normal1Location = shader.GetUniformLocation("_normalMap1");
            int specular1Location = shader.GetUniformLocation("_specularMap1");
            int env1Location = shader.GetUniformLocation("_envMap1");

            int fresnelPowerLocation = shader.GetUniformLocation("_fresnelPower");
            int fresnelBiasLocation = shader.GetUniformLocation("_fresnelBias");
            int fresnelScaleLocation = shader.GetUniformLocation("_fresnelScale");

            if (diffuse1Location != -1)
            {
                GL.ActiveTexture(TextureUnit.Texture0);
                GL.BindTexture(
                    TextureTarget.Texture2D,
                    (material.m_textures[0] != 0 && !Settings.overrideColour) ? material.m_textures[0] : m_grayTexture);
                GL.Uniform1(diffuse1Location, 0);
            }
            if (normal1Location != -1)
            {
                GL.ActiveTexture(TextureUnit.Texture1);
                GL.BindTexture(
                    TextureTarget.Texture2D,
                    (material.m_textures[1] != 0 && !Settings.overrideNormal) ? material.m_textures[1] : m_blueTexture);
                GL.Uniform1(normal1Location, 1);
            }
            if (specular1Location != -1)
            {
                GL.ActiveTexture(TextureUnit.Texture2);
                GL.BindTexture(
                    TextureTarget.Texture2D,
                    (material.m_textures[2] != 0 && !Settings.overrideSpecular) ? material.m_textures[2] : m_blackTexture);
                GL.Uniform1(specular1Location, 2);
            }
            if (env1Location != -1)
            {
                GL.ActiveTexture(TextureUnit.Texture3);
                GL.BindTexture(
                    TextureTarget.TextureCubeMap,
                    material.m_textures[7] != 0 ? material.m_textures[7] : m_envTexture);
                GL.Uniform1(env1Location, 3);
            }

            // One buffer serves all three lookups, and only data[0] is read after each call.
            float[] data = new float[4];
            if (fresnelPowerLocation != -1)
            {
                material.GetConstant(3562794045, data, 4.0f);
                GL.Uniform1(fresnelPowerLocation, data[0]);
            }
            if (fresnelBiasLocation != -1)
            {
                material.GetConstant(4128062513, data, 0.0f);
                GL.Uniform1(fresnelBiasLocation, data[0]);
            }
            if (fresnelScaleLocation != -1)
            {
                material.GetConstant(2476197913, data, 1.0f);
                GL.Uniform1(fresnelScaleLocation, data[0]);
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // GLView
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "GLView";
            this.Size = new System.Drawing.Size(0, 0);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The left button starts capture; OnMouseMove moves the camera only while captured, and
        /// HandleIdleTime stops invalidating meanwhile.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (!Capture && e.Button == MouseButtons.Left)
            {
                Capture = true;
            }
        }

        /// <summary>
        /// While captured, the pixel delta since the last move drives the camera: left orbits,
        /// middle pans, right zooms. The delta is measured against the last position seen on any
        /// move, captured or not.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (Capture)
            {
                int deltaX = e.X - m_lastMouseX;
                int deltaY = e.Y - m_lastMouseY;
                if (e.Button == MouseButtons.Left)
                {
                    // 88.2 degrees, about 1.539 radians; keeping elevation short of ±90 degrees
                    // stops the view direction from lining up with the LookAt up vector (0, 1, 0).
                    // Each pixel turns the camera by 0.01 radians.
                    float elevLimit = 88.2f * (float)Math.PI / 180.0f;
                    m_cameraAzim -= deltaX * 0.01f;
                    m_cameraElev += deltaY * 0.01f;
                    if (m_cameraElev > elevLimit)
                    {
                        m_cameraElev = elevLimit;
                    }
                    else if (m_cameraElev < -elevLimit)
                    {
                        m_cameraElev = -elevLimit;
                    }

                    InvalidateView();
                }
                else if (e.Button == MouseButtons.Middle)
                {
                    // These three values are the same eye direction as in SetShaderFrameStates,
                    // under the names shown.
                    float cosEl = (float)(Math.Sin(m_cameraAzim) * Math.Cos(m_cameraElev));
                    float cosAZ = (float)Math.Sin(m_cameraElev);
                    float sinEl = (float)(Math.Cos(m_cameraAzim) * Math.Cos(m_cameraElev));

                    Matrix4 camMatrix = Matrix4.LookAt(
                                        new Vector3(
                                            cosEl * m_cameraDist + m_cameraFocus.X,
                                            cosAZ * m_cameraDist + m_cameraFocus.Y,
                                            sinEl * m_cameraDist + m_cameraFocus.Z),
                                        m_cameraFocus,
                                        new Vector3(0.0f, 1.0f, 0.0f));
                    // Rows one and two of the inverted view matrix are the camera's right and up
                    // axes in world space, so the focus moves within the screen plane. The step is
                    // 0.002 × distance per pixel: at distance 10, a 50-pixel drag moves the focus
                    // 1 unit.
                    Matrix4 camMatrixInv = Matrix4.Invert(camMatrix);
                    m_cameraFocus.X -= camMatrixInv.M11 * deltaX * m_cameraDist * 0.002f;
                    m_cameraFocus.Y -= camMatrixInv.M12 * deltaX * m_cameraDist * 0.002f;
                    m_cameraFocus.Z -= camMatrixInv.M13 * deltaX * m_cameraDist * 0.002f;
                    m_cameraFocus.X += camMatrixInv.M21 * deltaY * m_cameraDist * 0.002f;
                    m_cameraFocus.Y += camMatrixInv.M22 * deltaY * m_cameraDist * 0.002f;
                    m_cameraFocus.Z += camMatrixInv.M23 * deltaY * m_cameraDist * 0.002f;

                    InvalidateView();
                }
                else if (e.Button == MouseButtons.Right)
                {
                    // Dragging down zooms out and up zooms in: 10 pixels down multiplies the
                    // distance by 1.2. An upward move of 50 pixels or more in one event makes the
                    // factor zero or negative, which the lower clamp turns into 0.01.
                    m_cameraDist *= (float)(1.0 + (deltaY * 0.02));
                    if (m_cameraDist < 0.01f)
                    {
                        m_cameraDist = 0.01f;
                    }
                    else if (m_cameraDist > 1000.0f)
                    {
                        m_cameraDist = 1000.0f;
                    }

                    InvalidateView();
                }
            }

            m_lastMouseX = e.X;
            m_lastMouseY = e.Y;

            PrintView();
        }

        /// <summary>
        /// Releasing any button ends capture, so HandleIdleTime resumes its redraws.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (Capture)
            {
                Capture = false;
            }
        }

        /// <summary>
        /// OnPaint draws only when m_viewDirty is true, and Invalidate queues the paint that sees
        /// it.
        /// </summary>
        public void InvalidateView()
        {
            m_viewDirty = true;
            Invalidate();
        }

        /// <summary>
        /// Clears the boxes without requesting a redraw, unlike AddDebugBound; they stay on screen
        /// until the next dirty paint.
        /// </summary>
        public void ResetDebugBounds()
        {
            m_debugBounds.Clear();
        }

        public void AddDebugBound(BoxBound bound)
        {
            m_debugBounds.Add(bound);
            InvalidateView();
        }

        /// <summary>
        /// Removes the first entry equal to bound by List.Remove's equality, and like
        /// ResetDebugBounds does not redraw.
        /// </summary>
        public void RemoveDebugBound(BoxBound bound)
        {
            m_debugBounds.Remove(bound);
        }
    }
}
