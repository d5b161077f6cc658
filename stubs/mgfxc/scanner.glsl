// Input for the stand-in for MonoGame's effect compiler mgfxc (which needs Windows here): see Program.cs.
// Placeholder for the "scanner" effect: draws the sprite's texture times its vertex colour, unchanged.
// The uniforms are the parameters the game sets, with the types it sets them as; nothing reads them yet.
uniform float tint_red, tint_green, tint_blue, sample_size_x, sample_size_y;
uniform float ux, uy, uw, uh, tx, ty, tw, th, seed, alpha, brightness, noise, target;
uniform bool randomize, invert;

uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
}
