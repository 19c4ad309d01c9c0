#version 120
// Glass fragment program: the environment cube map blended over the colour map by a Fresnel term.
uniform sampler2D _colourMap1;
uniform samplerCube _envMap1;
uniform float _fresnelPower;
uniform float _fresnelBias;
uniform float _fresnelScale;
varying vec3 v_worldPos;
varying vec3 v_normal;
varying vec2 v_uv;
varying vec3 v_eye;

void main()
{
    vec3 n = normalize(v_normal);
    vec3 i = normalize(v_worldPos - v_eye);
    float fresnel = clamp(_fresnelBias + _fresnelScale * pow(1.0 + dot(i, n), _fresnelPower), 0.0, 1.0);
    vec4 colour = texture2D(_colourMap1, v_uv);
    vec3 env = textureCube(_envMap1, reflect(i, n)).rgb;
    gl_FragColor = vec4(mix(colour.rgb, env, fresnel), max(colour.a, fresnel));
}
