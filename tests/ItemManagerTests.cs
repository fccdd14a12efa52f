/*
 * Checks where ItemManager may put an item and what placing one needs. On a tile that refuses an
 * item, ItemMake returns false, and a second item on a cell takes the first one's place.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace king.Tests
{
    public class ItemManagerTests
    {
        [Fact]
        public void ItemsGoOnlyOnTheirTilesOneToACell()
        {
            var items = new Play().Game.ItemManager();

            Assert.False(items.ItemMake("剣", new Vector3(3, 5, 0)));
            Assert.False(items.ItemMake("テント", new Vector3(10, 18, 1)));
            Assert.True(items.ItemMake("剣", new Vector3(10, 18, 1)));
            Assert.True(items.ItemMake("テント", new Vector3(2, 2, 0)));
            // The 盾 replaces the テント on (2,2,0), which is why the list holds 剣 and 盾.
            Assert.True(items.ItemMake("盾", new Vector3(2, 2, 0)));

            Assert.Equal(new[] { "剣", "盾" }, items.ItemList().Select(i => i.Name));
            Assert.False(items.Deleter(new Vector3(4, 4, 0)));
        }

        [Fact]
        public void NoItemIsPlacedWithoutTheGold()
        {
            var play = new Play();
            play.Game.gold = 5;

            // A press and release on map cell (2,17,0) with only 5 gold changes neither the items
            // nor the gold.
            play.Frames("77 437 1\n77 437 0\n");

            Assert.Empty(play.Game.ItemManager().ItemList());
            Assert.Equal(5, play.Game.gold);
        }
    }
}
