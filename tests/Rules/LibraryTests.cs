/*
 * Tests three library types directly, without starting the game. For Grid2D it covers conversion
 * between grid and world units, circle filling, and the pool of free cells. For
 * MarkovNameGenerator it covers unused names and the minimum length, with a timeout guarding
 * NextName. For Tile it covers placement and the sprite chosen by Init, and an ES2 save and load
 * round trip. The tile test resets Host on DataPath and registers a SpriteManager whose sprites
 * Tile resolves by name and id.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GarneRa.Tilemap;
using GarneRa.utility;
using UnityEngine;
using Xunit;

namespace CannonRun.Tests.Rules
{
    /// <summary>Jobs 22 to 24: Grid2D, MarkovNameGenerator and Tile.</summary>
    public class LibraryTests : GameTest
    {
        [Fact]
        public void GridConvertsBetweenGridAndWorld()
        {
            // Cell size 0.5 on a 4 by 3 grid.
            var grid = new Grid2D(0.5f, 4, 3);

            // Each coordinate is multiplied by the cell size: (2, 3, 4) × 0.5 = (1, 1.5, 2).
            Assert.Equal(new Vector3(1f, 1.5f, 2f), grid.ConvertGridToWorld(2, 3, 4));
            Assert.Equal(1.5f, grid.ConvertGridToWorld(3));
            // 1.3 / 0.5 = 2.6 gives cell 2, so the fraction is dropped rather than rounded.
            Assert.Equal(2, grid.ConvertWorldToGrid(1.3f));
        }

        // A radius 2 circle covers rows of 0, 3, 4 and 3 cells; the corners clip it.
        [Theory]
        [InlineData(0, 0, "0,0 1,0 0,1 1,1")]
        [InlineData(3, 2, "2,1 3,1 1,2 2,2 3,2")]
        public void FillCircleClipsAtTheEdgesAndThePoolKeepsTheFreeCells(int _x, int _y, string _filled)
        {
            var grid = new Grid2D(1f, 4, 3);
            // The stale entry must be gone afterwards, which shows UpdateGridPool rebuilds the
            // list rather than appending to it.
            var pool = new ArrayList { "stale" };

            // The cells filled for each centre are listed in _filled; every other cell must come
            // back as free.
            grid.FillCircle(_x, _y, 2, 4, 3);
            grid.UpdateGridPool(4, 3, ref pool);

            string[] free = pool.Cast<GridPoint>().Select(_p => _p.coord.x + "," + _p.coord.y).ToArray();
            // All 12 cells as "x,y", x first, in the order the pool is expected to list its free
            // cells, since Assert.Equal compares sequences in order.
            string[] all = Enumerable.Range(0, 12).Select(_i => (_i / 3) + "," + (_i % 3)).ToArray();
            Assert.Equal(all.Except(_filled.Split(' ')), free);
        }

        [Fact]
        public void MarkovNamesAreUnusedAndLongEnoughUntilReset()
        {
            // "anna" with order 2 can only give "Anna" and "Nna".
            var generator = new MarkovNameGenerator(new[] { "anna" }, 2, 3);
            // A minimum length of 4 rules out "Nna" and leaves only "Anna"; a minimum of 5 leaves
            // nothing.
            var longOnly = new MarkovNameGenerator(new[] { "anna" }, 2, 4);

            // Repeated 20 times; each round must give both names once, then null, until Reset.
            for (int i = 0; i < 20; i++)
            {
                Assert.Equal(new[] { "Anna", "Nna" }, new[] { Next(generator), Next(generator) }.OrderBy(_n => _n));
                Assert.Null(Next(generator));
                generator.Reset();
                Assert.Equal("Anna", Next(longOnly));
                longOnly.Reset();
            }
            // When no name is long enough, NextName must return null within the timeout.
            Assert.Null(Next(new MarkovNameGenerator(new[] { "anna" }, 2, 5)));
        }

        [Fact]
        public void TileInitPlacesAndSpritesAndSaveLoadRoundTrips()
        {
            Host.Reset(DataPath);
            // Sprites named ground_3 and ground_5; Init with id 5 must pick ground_5.
            var sprites = new[] { new Sprite { name = "ground_3" }, new Sprite { name = "ground_5" } };
            new GameObject("SpriteManager").AddComponent<SpriteManager>().Sprites = sprites;
            Tile tile = NewTile();
            var settings = new ES2Settings();

            // Init(2, 1) places the tile at x + 0.5 = 2.5 and -(y + 0.5) = -1.5.
            tile.Init(2, 1, "ground", 5);
            tile.transform.localScale = new Vector3(2f, 2f, 1f);
            tile.SetSpriteColor(Color.red);
            using (ES2Writer writer = ES2Writer.Create("tile", settings))
            {
                tile.Save(writer);
                writer.Save(false);
            }
            Tile loaded = NewTile();
            using (ES2Reader reader = ES2Reader.Create("tile", settings))
            {
                // Load takes the same name as Init and reports success; the loaded tile must match
                // the original in every field checked below.
                Assert.True(loaded.Load(reader, "ground"));
            }

            foreach (Tile t in new[] { tile, loaded })
            {
                Assert.Equal((2, 1, 5), (t.X, t.Y, t.Id));
                Assert.Equal(new Vector3(2.5f, -1.5f, 0f), t.transform.localPosition);
                Assert.Equal(new Vector3(2f, 2f, 1f), t.transform.localScale);
                Assert.Equal(Color.red, t.GetComponent<SpriteRenderer>().color);
                // Same instance, so the sprite is taken from SpriteManager by reference.
                Assert.Same(sprites[1], t.GetSprite());
            }
        }

        // A NextName that never returned would hang the test run.
        private static string Next(MarkovNameGenerator _generator)
        {
            // NextName runs on a task, so the wait below fails after 5000 ms instead of blocking.
            Task<string> name = Task.Run(() => _generator.NextName);
            Assert.True(name.Wait(5000), "no unused name left");
            return name.Result;
        }

        private static Tile NewTile()
        {
            var go = new GameObject("Tile");
            go.AddComponent<SpriteRenderer>();
            return go.AddComponent<Tile>();
        }
    }
}
