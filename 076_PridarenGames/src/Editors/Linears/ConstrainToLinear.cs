using System;
using System.Xml.Serialization;
using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;
using Pridaren.VectorMath;

namespace Pridaren.Games.Editors.Linears
{
    /// <summary>
    /// Each tick moves Outputs[0] to the point at fraction param along the linear found at
    /// Inputs[1].
    /// </summary>
    public class ConstrainToLinear : Constraint, IBuildSceneNode
    {
        [DomComplexType("constrainToLinearType", "gap")]
		public static DomComplexType Type;
		
        [DomMetaAttribute("param", "constrainToLinearType", "gap")]
		public static DomMetaAttribute ParamAttribute;

		/// <summary>
		/// Returns true in every case. It does nothing when there is no output, fewer than two
		/// inputs, or either interface is missing.
		/// </summary>
		public override bool Tick(int timeStamp)
		{
			float param = (float)InternalObject.GetAttribute( ParamAttribute );

			// find objects by using outputs and inputs
			if( Outputs.Count > 0 )
			{
				IRenderableNode outputRenderable = Outputs[0].CreateInterface<IRenderableNode>(); 
			
				if( Inputs.Count > 1 )
				{	
					ILinear linear = Inputs[1].CreateInterface<ILinear>();
				
					if( outputRenderable != null && linear != null )
					{
						Matrix4F m = linear.Interpolate( param );
						// Only position is used; the orientation in the interpolated matrix is
						// dropped.
						Vec3F translation = new Vec3F( m.M[12], m.M[13], m.M[14] );
						
						// if the linear is a renderable then calculate the translation in WorldSpace
						// by converting it in linearspace and pass it through the linears
						// transform matrix
						IRenderableNode linearRenderable = linear.As<IRenderableNode>();
						if ( linearRenderable != null )
						{
							linearRenderable.Transform.Transform( translation, out translation );
						}
						
						outputRenderable.Translation = translation;
					}
				}
			}
			
			return true;
		}
		
		public bool CreateByGraphBuilder
		{
			get
			{
				return true;
			}
		}
		
		public void OnBuildNode( SceneNode node)
		{
		}
    }
}
