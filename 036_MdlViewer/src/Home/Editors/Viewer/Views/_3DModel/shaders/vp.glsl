#version 120
// Vertex program of the model view: rows of the matrices come in as vec4 arrays (GLView sets them row by row).
uniform vec4 _world[4];
uniform vec4 _viewProjection[4];
uniform vec4 _cameraMat[4];
varying vec3 v_worldPos;
varying vec3 v_normal;
varying vec2 v_uv;
varying vec3 v_eye;

vec4 mulRows(vec4 v, vec4 m[4]) { return v.x * m[0] + v.y * m[1] + v.z * m[2] + v.w * m[3]; }

void main()
{
    vec4 world = mulRows(vec4(gl_Vertex.xyz, 1.0), _world);
    v_worldPos = world.xyz;
    v_normal = mulRows(vec4(gl_Normal, 0.0), _world).xyz;
    v_uv = gl_MultiTexCoord0.xy;
    v_eye = _cameraMat[3].xyz;
    gl_Position = mulRows(world, _viewProjection);
}
