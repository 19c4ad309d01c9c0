/*
 * Runs a small position-based particle simulation. Init stores the starting positions, measures
 * each spring's rest length and records the pinned particles. Each TimeStep sets every
 * acceleration to gravity, advances positions with Verlet integration from current and previous
 * positions, and then runs three relaxation passes. Each pass pushes particles out of the ground
 * plane, pulls spring pairs back to rest length and snaps pinned particles home. Velocity exists
 * only as the difference between the current and previous position arrays. RenderSelf, ApplyTo and
 * TimeStep all do nothing until Init has run.
 */
using OpenTK.Graphics.OpenGL;

namespace MdlViewer
{
    public class ParticlePhysics
    {
        /// <summary>
        /// Init physics on a given set of particles
        /// </summary>
        /// <param name="particles">Initial particle positions</param>
        /// <param name="springs">Spring definitions connecting particles</param>
        /// <param name="fixedArray">Array of indices of particles to pinned into place</param>
        public void Init(float timeStep, OpenTK.Vector3 gravity, OpenTK.Vector3[] particles, IntPair[] springs, int[] fixedArray)
        {
            m_timeStep = timeStep;
            m_gravity = gravity;
            // m_origx keeps the caller's array itself, so Reset restores whatever that array holds
            // at the moment Reset is called.
            m_origx = particles;
            m_x = new OpenTK.Vector3[particles.Length];
            m_prevx = new OpenTK.Vector3[particles.Length];
            m_a = new OpenTK.Vector3[particles.Length];

            // Reset must run before the spring lengths are measured, since those lengths are taken
            // from m_x.
            Reset();

            // Initialise "static" plane constraints
            m_planes = new OpenTK.Vector4[1];
            // With normal (0, 1, 0) and offset 0, a particle's signed distance is simply its y, so
            // anything below y = 0 is pushed back up.
            m_planes[0] = new OpenTK.Vector4(0.0f, 1.0f, 0.0f, 0.0f); // y = 0.0f

            // Init springs
            m_springs = springs;
            m_springLengths = new float[springs.Length];
            for(int i=0; i<springs.Length; ++i)
            {
                // Rest lengths come from the starting positions, and each spring's i0 and i1 must
                // index valid particles.
                m_springLengths[i] = (m_x[m_springs[i].i0] - m_x[m_springs[i].i1]).Length;
            }

            // Fixed particles
            m_fixed = new int[fixedArray.Length];
            // The indices are copied, so later changes to the caller's array do not change which
            // particles are pinned.
            System.Array.Copy(fixedArray, m_fixed, m_fixed.Length);
        }

        /// <summary>
        /// Reset particle state
        /// </summary>
        public void Reset()
        {
            // Making previous equal to current gives every particle zero velocity.
            System.Array.Copy(m_origx, m_x, m_origx.Length);
            System.Array.Copy(m_origx, m_prevx, m_origx.Length);
            System.Array.Clear(m_a, 0, m_a.Length);
        }

        /// <summary>
        /// Perform simulation step
        /// </summary>
        public void TimeStep()
        {
            if(m_x != null)
            {
                AccumulateForces();
                Integrate();
                EnforceConstraints();
            }
        }

        private void AccumulateForces()
        {
            for(uint i=0; i<m_a.Length; ++i)
            {
                // Acceleration is overwritten rather than added to, so gravity is the only force
                // applied.
                m_a[i] = m_gravity;
            }
        }

        private void Integrate()
        {
            float dtSqrd = m_timeStep * m_timeStep;
            for(uint i=0; i<m_x.Length; ++i)
            {
                OpenTK.Vector3 tempx = new OpenTK.Vector3(m_x[i]);
                OpenTK.Vector3 tempPrevx = new OpenTK.Vector3(m_prevx[i]);
                OpenTK.Vector3 tempA = new OpenTK.Vector3(m_a[i]);
                // Verlet step: x + (x - prev) + a·dt². For example, x = 1, prev = 0.9, a = -10 and
                // dt = 0.1 give 2 - 0.9 - 0.1 = 1.0.
                m_x[i] = tempx*2.0f - tempPrevx + tempA*dtSqrd;
                m_prevx[i] = tempx;
            }
        }

        private void EnforceConstraints()
        {
            // Enforce constraints multiple times for better results
            for(uint iterations=0, maxIterations=3; iterations<maxIterations; ++iterations)
            {
                // Surface constraints
                for(int platformIter=0; platformIter<m_planes.Length; ++platformIter)
                {
                    OpenTK.Vector3 platformN = new OpenTK.Vector3(m_planes[platformIter].X,
                                                                      m_planes[platformIter].Y,
                                                                      m_planes[platformIter].Z);
                    float platformC = m_planes[platformIter].W;

                    // Compute abritrary plane basis.
                    OpenTK.Vector3 up = (1.0f - System.Math.Abs(platformN.Y) < 0.000001f) ? new OpenTK.Vector3(0.0f, 0.0f, 1.0f) : new OpenTK.Vector3(0.0f, 1.0f, 0.0f);
                    OpenTK.Vector3 planeU = OpenTK.Vector3.Normalize(OpenTK.Vector3.Cross(up, platformN));
                    OpenTK.Vector3 planeV = OpenTK.Vector3.Normalize(OpenTK.Vector3.Cross(platformN, planeU));

                    for(uint particleIter=0; particleIter<m_x.Length; ++particleIter)
                    {
                        // Get distance from particle to plane.
                        float dist = OpenTK.Vector3.Dot(m_x[particleIter], platformN) + platformC;
                        if(dist < 0.0f)
                        {
                            // Accumulate penetration velocity and correct position.
                            m_x[particleIter] += platformN * -dist;
                            // After the push-out, current minus previous is the particle's implied
                            // velocity.
                            OpenTK.Vector3 velocity = (m_x[particleIter] - m_prevx[particleIter]);

                            if(velocity.Length > 0.00001)
                            {
                                // Modify particle's velocity so it's not penetrating the platform any more.
                                velocity = OpenTK.Vector3.Normalize(velocity);
                                // Keeps only the part of the direction that lies in the plane,
                                // which is the sliding direction.
                                OpenTK.Vector3 velocityInPlaneSpace = planeU * OpenTK.Vector3.Dot(velocity, planeU) + planeV * OpenTK.Vector3.Dot(velocity, planeV);
                                float velocityLen = velocityInPlaneSpace.Length;
                                if(velocityLen > 0.00001)
                                {
                                    velocityInPlaneSpace *= (1.0f / velocityLen);
                                    // Moving prev along the sliding direction cuts the next step's
                                    // tangential motion by up to the penetration depth, which acts
                                    // as friction. velocity was normalised, so velocityLen is at
                                    // most 1. Example: penetration 0.02 while sliding along +x
                                    // moves prev 0.02 along +x.
                                    m_prevx[particleIter] += velocityInPlaneSpace * System.Math.Min(velocityLen, -dist * 1.0f);
                                }
                            }
                        }
                    }
                }

                // Update spring particle positions
                for(uint springIter=0; springIter<m_springs.Length; ++springIter)
                {
                    OpenTK.Vector3 p1 = m_x[m_springs[springIter].i0];
                    OpenTK.Vector3 p2 = m_x[m_springs[springIter].i1];

                    OpenTK.Vector3 xx = p1 - p2;
                    float len = xx.Length;
                    // Each end moves half the excess. Example: rest length 1 and length 1.2 give
                    // offset 1/6, so each end moves 0.1 toward the other and the length returns to
                    // 1.0.
                    float offset = (len - m_springLengths[springIter]) / len;
                    xx *= (0.5f * offset);

                    m_x[m_springs[springIter].i0] -= xx;
                    m_x[m_springs[springIter].i1] += xx;
                }

                // Keep fixed particles in their intial positions
                foreach(int fixedIndex in m_fixed)
                {
                    // Pinned particles are restored after the springs in every pass, so spring
                    // corrections cannot drag them away.
                    m_x[fixedIndex] = m_origx[fixedIndex];
                }
            }
        }

        /// <summary>
        /// Draws springs
        /// </summary>
        public void RenderSelf()
        {
            if(m_springs == null)
                return;

            // Draw collider constraints.
            GL.Color4(1.0f, 1.0f, 1.0f, 1.0f);
            // Draws one white line per spring between its current endpoint positions.
            GL.Begin(BeginMode.Lines);
            for(uint i=0; i<m_springs.Length; ++i)
            {
                GL.Vertex3(m_x[m_springs[i].i0]);
                GL.Vertex3(m_x[m_springs[i].i1]);
            }
            GL.End();
        }

        /// <summary>
        /// Apply current physics state to skeleton data
        /// </summary>
        /// <param name="skeleton">Skeleton data to update</param>
        public void ApplyTo(SkeletonData skeleton)
        {
            if(skeleton != null && m_x != null)
            {
                // Passes the live position array rather than a copy.
                skeleton.FromPoints(m_x);
            }
        }

        private float m_timeStep;
        private OpenTK.Vector3 m_gravity;
        private OpenTK.Vector3[] m_origx;
        private OpenTK.Vector3[] m_x;
        private OpenTK.Vector3[] m_prevx;
        private OpenTK.Vector3[] m_a;

        private OpenTK.Vector4[] m_planes;
        private IntPair[] m_springs;
        private float[] m_springLengths;
        private int[] m_fixed;
    }
}
