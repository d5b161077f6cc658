// Input for the stand-in for MonoGame's effect compiler mgfxc (which needs Windows here): see Program.cs.
// Placeholder for the "shader" effect: draws the sprite's texture times its vertex colour, unchanged.
// The uniforms are the parameters the game sets, with the types it sets them as; nothing reads them yet.
uniform float alpha, brightness, invert;

uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
}
