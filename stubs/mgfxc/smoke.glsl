// Input for the stand-in for MonoGame's effect compiler mgfxc (which needs Windows here): see Program.cs.
// Placeholder for the "smoke" effect: draws the sprite's texture times its vertex colour, unchanged.
// The uniforms are the parameters the game sets, with the types it sets them as; nothing reads them yet.
uniform bool pixelate, randomize;
uniform int pixels;
uniform float seed, alpha, centre_radius, outer_ring_radius, outer_ring_thickness;

uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
}
