// Input for the stand-in for MonoGame's effect compiler mgfxc (which needs Windows here): see Program.cs.
// Placeholder for the "collision" effect: draws the sprite's texture times its vertex colour, unchanged.
// The uniforms are the parameters the game sets, with the types it sets them as; nothing reads them yet.
uniform float alpha, deathframe, brightness, invert;

uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
}
