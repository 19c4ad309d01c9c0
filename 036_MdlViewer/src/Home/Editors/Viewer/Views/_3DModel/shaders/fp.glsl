#version 120
// Fragment program: colour map lit by an ambient term and the first light, specular map on top.
uniform sampler2D _colourMap1;
uniform sampler2D _specularMap1;
uniform vec3 _light0Position;
uniform vec3 _lightAmbient;
uniform vec3 _light0Colour;
uniform float _lightAttenNear;
uniform float _lightAttenFar;
varying vec3 v_worldPos;
varying vec3 v_normal;
varying vec2 v_uv;
varying vec3 v_eye;

void main()
{
    vec4 colour = texture2D(_colourMap1, v_uv);
    vec3 n = normalize(v_normal);
    vec3 toLight = _light0Position - v_worldPos;
    float dist = length(toLight);
    vec3 l = toLight / max(dist, 0.0001);
    float atten = 1.0 - clamp((dist - _lightAttenNear) / max(_lightAttenFar - _lightAttenNear, 0.0001), 0.0, 1.0);
    float diffuse = max(dot(n, l), 0.0) * atten;
    vec3 h = normalize(l + normalize(v_eye - v_worldPos));
    vec3 spec = texture2D(_specularMap1, v_uv).rgb * pow(max(dot(n, h), 0.0), 32.0) * atten;
    gl_FragColor = vec4(colour.rgb * (_lightAmbient + _light0Colour * diffuse) + spec * _light0Colour, colour.a);
}
