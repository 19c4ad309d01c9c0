/*
 * Hosts an OpenGL view that turns the main form's loaded model into Mesh objects and draws them
 * with an orbit camera that the mouse controls. RefreshContent builds the meshes, fills the scene
 * statistics and frames the camera on the model's bounding sphere. ClearContent disposes the
 * meshes, and Update re-skins them against the current skeleton. Any change to the camera, the
 * size or the settings goes through InvalidateView, which sets a dirty flag and queues a paint.
 * OnPaint rebuilds the frame only while that flag is set and reads the lighting, wireframe,
 * background, particle and skeleton state from Program.m_mainForm.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace MdlViewer
{
	public class GLView : GLControl
	{
		bool m_viewDirty = true;

		float m_time = 0;
		/// <summary>
		/// The camera sits on a sphere around the focus point, with azimuth and elevation in
		/// radians and m_cameraDist as its radius.
		/// </summary>
		float m_cameraAzim = 0, m_cameraElev = 0, m_cameraDist = 1, m_cameraFocusX = 0, m_cameraFocusY = 0, m_cameraFocusZ = 0;
		int m_lastMouseX, m_lastMouseY;

		/// <summary>
		/// Radius taken from the model bound; the projection scales its near and far planes by it.
		/// </summary>
		float m_sceneBound = 1;

		List<Mesh> m_elements = new List<Mesh>();

		public GLView()
		{
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// The context is made current first so that the state calls below apply to this
			// control's context.
			MakeCurrent();

			// Setup default state rendering
			GL.EnableClientState(EnableCap.VertexArray);
			GL.EnableClientState(EnableCap.NormalArray);
			GL.EnableClientState(EnableCap.TextureCoordArray);
			GL.EnableClientState(EnableCap.ColorArray);
			GL.Enable(EnableCap.Texture2D);
			GL.Enable(EnableCap.DepthTest);
			GL.Enable(EnableCap.Normalize);
			GL.Enable(EnableCap.Lighting);
			GL.Enable(EnableCap.Light0);

			// With w = 0 the light is directional, and because the modelview is still identity
			// here it stays fixed relative to the viewer.
			GL.Light(LightName.Light0, LightParameter.Position, new float[] { 0, 0, 1, 0 });

			GL.Light(LightName.Light0, LightParameter.Ambient, new float[] { 1.0f, 1.0f, 1.0f, 1.0f });
			GL.Light(LightName.Light0, LightParameter.Diffuse, new float[] { 1.0f, 1.0f, 1.0f, 1.0f });
			GL.Light(LightName.Light0, LightParameter.Specular, new float[] { 0, 0, 0, 1 });
			GL.Light(LightName.Light0, LightParameter.SpotExponent, new float[] { 1.0f, 1.0f, 1.0f, 1.0f });

			GL.LightModel(LightModelParameter.LightModelAmbient, new float[] { 0.2f, 0.2f, 0.2f, 1.0f });
			GL.LightModel(LightModelParameter.LightModelTwoSide, 1);
			GL.LightModel(LightModelParameter.LightModelLocalViewer, 1);

			GL.Material(MaterialFace.Front, MaterialParameter.Ambient, new float[] { 0.3f, 0.3f, 0.3f, 1.0f });
			GL.Material(MaterialFace.Front, MaterialParameter.Diffuse, new float[] { 1.0f, 1.0f, 1.0f, 1.0f });
			GL.Material(MaterialFace.Front, MaterialParameter.Specular, new float[] { 1.0f, 1.0f, 1.0f, 1.0f });
			GL.Material(MaterialFace.Front, MaterialParameter.Emission, new float[] { 0.0f, 0.0f, 0.0f, 1.0f });
		}

		public void Update()
		{
			// Rebind animated skinning
			if (Program.m_mainForm.m_skeletonData != null)
			{
				foreach (Mesh element in m_elements)
					element.ApplySkinning(Program.m_mainForm.m_skeletonData);
			}
		}

		public void ClearContent()
		{
			foreach (Mesh mesh in m_elements)
				mesh.Dispose();
			m_elements.Clear();
		}

		public void RefreshContent()
		{
			ModelData modelData = Program.m_mainForm.m_modelData;

			// Initialize scene info
			Program.m_mainForm.m_sceneInfo.dataSize = 0;
			Program.m_mainForm.m_sceneInfo.numMeshes = modelData.elements.Length;
			Program.m_mainForm.m_sceneInfo.numMaterials = modelData.materials.Length;
			Program.m_mainForm.m_sceneInfo.numTriangles = 0;
			Program.m_mainForm.m_sceneInfo.numVertices = 0;

			// Create meshes
			for (int i = 0; i < modelData.elements.Length; i++)
			{
				// Elements with no vertices are skipped, so indices in m_elements don't line up
				// with modelData.elements.
				if (modelData.elements[i].numVertices > 0)
				{
					int j;
					// Linear search for the material whose hash matches; if none matches, j ends
					// at materials.Length and the index below throws IndexOutOfRangeException.
					for (j = 0; j < modelData.materials.Length; j++)
						if (modelData.materials[j].materialInstanceHash == modelData.elements[i].materialHash)
							break;

					// Add the mesh
					m_elements.Add(
						new Mesh(
							modelData.elements[i],
							modelData.materials[j]
						)
					);

					// Compute triangle and vertex counts
					Program.m_mainForm.m_sceneInfo.numTriangles += modelData.elements[i].indices.Length - 2;
					// The triangle count above treats each index list as a strip: 5 indices count
					// as 3 triangles.
					Program.m_mainForm.m_sceneInfo.numVertices += (int)modelData.elements[i].numVertices;
				}
			}

			// Initialize the camera
			m_sceneBound = modelData.bound[3];
			m_cameraFocusX = modelData.bound[0];
			m_cameraFocusY = modelData.bound[1];
			m_cameraFocusZ = modelData.bound[2];
			// With a 90° field of view, a sphere of radius r just fits at distance r / sin 45°,
			// about 1.414 r; a radius of 10 gives a distance of about 14.14.
			m_cameraDist = modelData.bound[3] / (float)Math.Sin(45 * Math.PI / 180);

			InvalidateView();
		}

		protected override void OnResize(EventArgs e)
		{
			GL.Viewport(0, 0, Width, Height);
			InvalidateView();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (DesignMode)
				return;

			if (m_viewDirty)
			{
				// Advances 0.1 on each redraw, not on each paint.
				m_time += 100 / 1000.0f;

				// Set view settings
				if (Program.m_mainForm.m_sceneInfo.lighting)
					GL.Enable(EnableCap.Lighting);
				else
					GL.Disable(EnableCap.Lighting);

				if (Program.m_mainForm.m_sceneInfo.wireframe)
					GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Line);
				else
					GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Fill);

				// Clear colours and buffers
				Color backgroundColour = Program.m_mainForm.m_sceneInfo.backgroundColour;
				GL.ClearColor(
					backgroundColour.R / 255.0f,
					backgroundColour.G / 255.0f,
					backgroundColour.B / 255.0f,
					1.0f
				);
				GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

				// Set up projection matrix
				GL.MatrixMode(MatrixMode.Projection);
				GL.LoadIdentity();
				// Near and far planes follow the bound: a bound of 10 gives 0.005 to 100.
				Glu.Perspective(90, (float)Width / (float)Height, m_sceneBound * 0.0005f, m_sceneBound * 10.0f);

				// Set up spherical coordinate camera
				float ex = (float)(Math.Sin(m_cameraAzim) * Math.Cos(m_cameraElev));
				float ey = (float)(Math.Sin(m_cameraElev));
				float ez = (float)(Math.Cos(m_cameraAzim) * Math.Cos(m_cameraElev));

				// Set up model view matrix
				GL.MatrixMode(MatrixMode.Modelview);
				GL.LoadIdentity();
				// The eye is the focus plus the unit direction times the distance; azimuth 0 and
				// elevation 0 place it on +Z of the focus, with +Y as up.
				Glu.LookAt(
					+ex * m_cameraDist + m_cameraFocusX,
					+ey * m_cameraDist + m_cameraFocusY,
					+ez * m_cameraDist + m_cameraFocusZ,
					m_cameraFocusX,
					m_cameraFocusY,
					m_cameraFocusZ,
					0,
					1,
					0
				);

				// Render elements, render non-transparent underneath transparent
				for (int i = 0; i < m_elements.Count; i++)
				{
					// Opaque meshes are drawn first so that blended meshes composite over depth
					// that has already been written.
					if (m_elements[i] != null && !m_elements[i].m_material.m_materialData.IsAlphaBlendEnabled())
						m_elements[i].Draw();
				}
				for (int i = 0; i < m_elements.Count; i++)
				{
					if (m_elements[i] != null && m_elements[i].m_material.m_materialData.IsAlphaBlendEnabled())
						m_elements[i].Draw();
				}

				// Reset useful GL states
				GL.Disable(EnableCap.Lighting);
				GL.Disable(EnableCap.AlphaTest);
				GL.Disable(EnableCap.Blend);
				// Buffers and texture are unbound so that the particle and skeleton drawing below
				// does not pick up the last mesh's bindings.
				GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
				GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
				GL.BindTexture(TextureTarget.Texture2D, 0);
				GL.DepthMask(false); // Debug rendering is non-depth, and will produce graphical glitches if a materials enables depth writing due to sorting

				// Render particle physics data
				if (Program.m_mainForm.m_particlePhysics != null)
					Program.m_mainForm.m_particlePhysics.RenderSelf();

				// Render skeleton data
				if (Program.m_mainForm.m_skeletonData != null)
					Program.m_mainForm.m_skeletonData.RenderSelf();

				// Lighting and depth writes are turned back on so that the next frame starts from
				// the state it expects.
				GL.Enable(EnableCap.Lighting);
				GL.DepthMask(true);

				m_viewDirty = false;
			}

			// Buffers are swapped on every paint, even when the dirty flag skipped rendering.
			SwapBuffers();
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

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			if (!Capture && e.Button == MouseButtons.Left)
				Capture = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			if (Capture)
			{
				// Deltas are taken from the last move event, and the last position is updated on
				// every move, captured or not.
				int deltaX = e.X - m_lastMouseX;
				int deltaY = e.Y - m_lastMouseY;

				if (e.Button == MouseButtons.Left)
				{
					// Left mouse button, rotate
					const float maxElev = 89 * (float)Math.PI / 180;
					// 0.01 radians per pixel, so 100 pixels turn about 57°; elevation is held
					// within ±89° so the view direction never lines up with the (0,1,0) up vector.
					m_cameraAzim -= deltaX * 0.01f;
					m_cameraElev += deltaY * 0.01f;
					if (m_cameraElev > maxElev)
						m_cameraElev = maxElev;
					else if (m_cameraElev < -maxElev)
						m_cameraElev = -maxElev;

					InvalidateView();
				}
				else if (e.Button == MouseButtons.Middle)
				{
					// Middle mouse button, pan
					float[] modelView = new float[16];
					// Reads the modelview of the last render; in column-major order, elements 0, 4
					// and 8 are the camera's right axis and 1, 5 and 9 its up axis in world space.
					GL.GetFloat(GetPName.ModelviewMatrix, modelView);

					// The pan scales with distance: at distance 10, a 50-pixel drag moves the
					// focus 1 unit.
					m_cameraFocusX -= (modelView[0] * deltaX) * m_cameraDist * 0.002f;
					m_cameraFocusY -= (modelView[4] * deltaX) * m_cameraDist * 0.002f;
					m_cameraFocusZ -= (modelView[8] * deltaX) * m_cameraDist * 0.002f;
					m_cameraFocusX += (modelView[1] * deltaY) * m_cameraDist * 0.002f;
					m_cameraFocusY += (modelView[5] * deltaY) * m_cameraDist * 0.002f;
					m_cameraFocusZ += (modelView[9] * deltaY) * m_cameraDist * 0.002f;

					InvalidateView();
				}
				else if (e.Button == MouseButtons.Right)
				{
					// Right mouse button, zoom
					m_cameraDist *= (float)(1 + deltaY * 0.02);
					// Each pixel scales the distance by 2%, so 10 pixels down gives ×1.2; a drag
					// of 50 pixels or more upward makes the factor 0 or below, which this clamp
					// catches. The range 0.01 to 1000 does not depend on the scene bound.
					if (m_cameraDist < 0.01f)
						m_cameraDist = 0.01f;
					else if (m_cameraDist > 1000)
						m_cameraDist = 1000;

					InvalidateView();
				}
			}

			m_lastMouseX = e.X;
			m_lastMouseY = e.Y;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			// Capture is released on any button release.
			if (Capture)
				Capture = false;
		}

		public void InvalidateView()
		{
			// The flag is set before Invalidate so that the queued paint re-renders instead of
			// only swapping.
			m_viewDirty = true;
			Invalidate();
		}
	}
}
