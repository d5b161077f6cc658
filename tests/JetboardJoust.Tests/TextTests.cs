using System.Collections.Generic;
using System.Linq;
using Xunit;
using com.alremex.generic;
using com.alremex.meat;
using com.alremex.meat.gameutil;
using com.alremex.meat.platform.xna;
using Microsoft.Xna.Framework.Graphics;

namespace JetboardJoust.Tests
{
    /// <summary>
    /// Bitmap-font text: paragraph layout and arcade name entry, with the game's fonts.
    /// </summary>
    [Collection("Game")]
    public class TextTests
    {
        /// <summary>
        /// Notes where each glyph is drawn instead of drawing it.
        /// </summary>
        class GlyphLog : XnaGraphics
        {
            public List<(float x, float y)> At = new List<(float x, float y)>();

            public GlyphLog() : base(GameHost.Game.GraphicsDevice, new RenderTarget2D(GameHost.Game.GraphicsDevice, 1, 1))
            {
            }

            public override void DrawRegion(Image img, MEATRectangle src, int transform, float x, float y, int anchor)
            {
                At.Add((x, y));
            }
        }

        [Theory]
        [InlineData(2)] // centred
        [InlineData(1)] // right-aligned
        public void AWideParagraphWrapsAndEachLineIsPlacedByItsOwnWidth(int halign)
        {
            GameHost.Start();
            // jbj8px cells are 6 pixels wide: "one two" is 42, "three four" 60.
            GraphicalFont font = new GraphicalFont("/jbj8px.gfnt");
            ParagraphFormat format = new ParagraphFormat(font.DefaultSpacing, 0, halign, 60);
            DrawableGraphicalText text = new DrawableGraphicalText(font, format, "one two three four");

            Assert.Equal(new[] { "one two", "three four" }, text.Lines.Cast<string>());
            Assert.Equal(60, text.Bounds.Width);
            Assert.Equal(2 * (font.Ascent + font.Descent), text.Bounds.Height);
            Assert.Equal(halign == 2 ? -30 : -60, text.Bounds.X);

            GlyphLog g = new GlyphLog();
            text.draw(g, 100, 50);
            float[] tops = g.At.Select(p => p.y).Distinct().OrderBy(y => y).ToArray();
            Assert.Equal(2, tops.Length);
            float[] lefts = tops.Select(y => g.At.Where(p => p.y == y).Min(p => p.x)).ToArray();
            Assert.Equal(halign == 2 ? new[] { 100 - 21f, 100 - 30f } : new[] { 100 - 42f, 100 - 60f }, lefts);
        }

        [Fact]
        public void SystemTextTakesItsTextAndColourAndDraws()
        {
            GameHost.Start();
            GraphicalFont font = new GraphicalFont("/jbj8px.gfnt");
            GenericDrawableText.text_type = GenericDrawableText.TEXT_SYSTEM;
            try
            {
                GenericDrawableText text = new GenericDrawableText(font, new ParagraphFormat(font.DefaultSpacing, 0, 2, 100), "start game", null);
                text.Text = "exit game";
                text.Color = MEATColor.White;
                text.Fill = true;
                Assert.True(text.draw(new GlyphLog(), 10, 10));
                Assert.NotNull(text.Bounds);
            }
            finally
            {
                GenericDrawableText.text_type = GenericDrawableText.TEXT_GRAPHICAL;
            }
        }

        [Fact]
        public void NameEntryCyclesLettersMovesTheCursorAndStopsAtTheMaximum()
        {
            GameHost.Start();
            // Made as HighscoreAgent.initStateRegisterScore makes it, and given keys as its
            // keyDown passes them on.
            GraphicalFont font = HighscoreAgent.FontRegister;
            TextEntry entry = new TextEntry(null, font, new ParagraphFormat(font.DefaultSpacing, 1, 34, 400),
                                            MEATColor.Transparent, HighscoreAgent.MAX_LETTERS, null);
            entry.Word = "";
            entry.InputMode = 2;
            entry.getFocus();

            // Up and down step through blank, a-z, 0-9, wrapping at both ends.
            Keys(entry, Movie.UP, Movie.UP);
            Assert.Equal("b", entry.Word);
            Keys(entry, Movie.DOWN, Movie.DOWN, Movie.DOWN);
            Assert.Equal("9", entry.Word);
            // Right goes one cell past the word, no further; left comes back.
            Keys(entry, Movie.RIGHT, Movie.RIGHT, Movie.UP);
            Assert.Equal("9a", entry.Word);
            Keys(entry, Movie.LEFT, Movie.DOWN);
            Assert.Equal("8a", entry.Word);

            // A letter in every cell: the cursor stops on the last, so later keys only change it.
            entry.Word = "";
            for (int i = 0; i < HighscoreAgent.MAX_LETTERS + 2; i++)
                Keys(entry, Movie.UP, Movie.RIGHT);
            Assert.Equal(new string('a', HighscoreAgent.MAX_LETTERS - 1) + "c", entry.Word);
        }

        static void Keys(TextEntry entry, params int[] keys)
        {
            foreach (int k in keys)
                entry.keyDown(k);
        }
    }
}
