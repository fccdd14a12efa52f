/*
 * Checks that MapFactory.MapLoad builds the 20 × 20 × 2 tile array from map.txt and the tile
 * table. It also checks that PitLoad hides pits only where a fall lands on a walkable cell, and
 * that a hero can still walk from the gate to the king.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace king.Tests
{
    public class MapFactoryTests
    {
        /// <summary>
        /// The tile table is read once for every test and is keyed by each row's first field.
        /// </summary>
        static readonly Dictionary<string, Dictionary<string, string>> Tiles = new CSVParser().parser("./Data/mapdata.csv");

        [Fact]
        public void MapLoadReadsTheLayers()
        {
            var map = new MapFactory().MapLoad("./Data/map.txt", 20, 20, 2, Tiles);

            Assert.Equal("城", map[1, 18, 0].name);
            Assert.True(map[1, 18, 0].move);
            Assert.False(map[0, 18, 0].move);
            Assert.Equal("門", map[10, 18, 1].name);
            Assert.Equal(new Vector3(10, 2, 1), map[10, 2, 1].position);
            Assert.Equal("王", map[10, 2, 1].name);
        }

        [Fact]
        public void PitLoadHidesPitsAndLeavesAWayFromTheGateToTheKing()
        {
            var etc = new CSVParser().parser("./Data/etcdata.csv");
            etc["落とし穴率"]["要素"] = "0.4"; // a single draw at this rate seldom leaves a way
            var factory = new MapFactory();
            var map = factory.PitLoad(factory.MapLoad("./Data/map.txt", 20, 20, 2, Tiles), etc);

            foreach (mapData tile in map)
            {
                if (tile.name != "穴") continue;
                // Y < 14 keeps Y + 5 at most 18, inside the 20 rows, and the cell there must be
                // walkable.
                Assert.True(tile.position.Y < 14 && map[(int)tile.position.X, (int)tile.position.Y + 5, (int)tile.position.Z].move);
            }
            // Walk from 門 as heroes can: a step to an open cell, or up five rows from 昇.
            var seen = new HashSet<Vector3> { new Vector3(10, 18, 1) };
            var open = new Stack<Vector3>(seen);
            while (open.Count > 0)
            {
                Vector3 at = open.Pop();
                var next = new List<Vector3> { at + Vector3.UnitX, at - Vector3.UnitX, at + Vector3.UnitY, at - Vector3.UnitY };
                if (map[(int)at.X, (int)at.Y, 1].name == "昇") next.Add(at - 5 * Vector3.UnitY);
                foreach (Vector3 n in next)
                {
                    mapData tile = map[(int)n.X, (int)n.Y, 1];
                    // seen.Add is false for a cell already reached, so each cell is pushed once
                    // and the walk ends.
                    if (tile.move && tile.name != "穴" && seen.Add(n)) open.Push(n);
                }
            }
            Assert.Contains(new Vector3(10, 2, 1), seen);
        }

        [Fact]
        public void PitLoadTakesAFloorThatReachesTheMapsEdge()
        {
            var factory = new MapFactory();
            var map = factory.MapLoad("./Data/map.txt", 20, 20, 2, Tiles);
            // This puts a walkable floor on column 19, the last one; the test passes only if
            // PitLoad returns, without throwing, the same array it got.
            map[19, 17, 1].name = "床";
            map[19, 17, 1].move = true;

            Assert.Same(map, factory.PitLoad(map, new CSVParser().parser("./Data/etcdata.csv")));
        }
    }
}
