// Input for the stand-in for MonoGame's effect compiler mgfxc (which needs Windows here): see Program.cs.
// Placeholder for the "terrain" effect: draws the sprite's texture times its vertex colour, unchanged.
// The uniforms are the parameters the game sets, with the types it sets them as; nothing reads them yet.
uniform float sample_size_x, sample_size_y, raster_size_x, raster_size_y, red, green, blue;
uniform float ux, uy, uw, uh, tx, ty, tw, th, seed, alpha, target_x, target_y;
uniform bool randomize, hscan, vscan;

uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
}
