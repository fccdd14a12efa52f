/*
 * Exercises the day rules of GameManager on a fresh Play per test, whose shipped tables start with
 * every appearance rate at 0. Each test sets its case by editing the unit table, a map tile or a
 * unit. It then runs one day with Play.Day or a run of mouse frames with Play.Frames, and checks
 * the units, tiles, items, gold or scene afterwards.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Xunit;

namespace king.Tests
{
    /// <summary>The rules of GameManager.NextDay and Update.</summary>
    public class GameManagerTests
    {
        [Fact]
        public void StopHoldsTime()
        {
            var play = new Play();
            play.Game.speed = "STOP";

            // One idle line held for 100 frames, more than the 60 after which JobTests sees SLOW
            // reach DAY 2.
            play.Frames("0 0 0 100\n");

            Assert.Equal(0, play.Game.day);
        }

        [Fact]
        public void MonstersAppearOnTheirTiles()
        {
            var play = new Play();
            play.Units["こうもり"]["出現確率"] = "1";
            play.Units["おおかみ"]["出現確率"] = "1";
            play.Units["スライム"]["出現確率"] = "1";
            // Only the slime gets 草出現 False, and the check below expects each slime on a tile past
            // row 10.
            play.Units["スライム"]["草出現"] = "False";

            play.Day();

            var tiles = play.UnitList.Where(u => u.Position.Z == 0).ToLookup(u => u.Name, u => play.Game.Map(u.Position));
            Assert.NotEmpty(tiles["こうもり"]);
            Assert.All(tiles["こうもり"], tile => Assert.Equal("木", tile.name));
            Assert.Equal("魔", Assert.Single(tiles["おおかみ"]).name);
            Assert.NotEmpty(tiles["スライム"]);
            Assert.All(tiles["スライム"], tile => Assert.True(tile.position.Y > 10));
        }

        /// <summary>
        /// The hero starts at 30 HP and 3 defence and is cut to 15: テント heals 10 and stays, 薬
        /// refills to 30 and is used up, 盾 adds 5 defence and is used up.
        /// </summary>
        [Theory]
        [InlineData("テント", 15 + 10, 3, 1)]
        [InlineData("薬", 30, 3, 0)]
        [InlineData("盾", 15, 3 + 5, 0)]
        public void ItemsActOnTheHeroStandingOnThem(string item, double hp, double def, int itemsLeft)
        {
            var play = new Play();
            // Boxed keeps the hero on its cell through the day, so the item placed under it acts
            // on it.
            Unit hero = play.Boxed();
            hero.Damage(15);
            play.Game.ItemManager().ItemMake(item, hero.Position);

            play.Day();

            Assert.Equal(new[] { hp, def }, new[] { hero.Hp, hero.Def });
            Assert.Equal(itemsLeft, play.Game.ItemManager().ItemList().Count);
        }

        [Fact]
        public void AHeroTakesTwoSwordsOrShieldsAtMost()
        {
            var play = new Play();
            Unit hero = play.Boxed();
            // With two item times already held, the sword on the cell is left live and the count
            // stays at 2.
            hero.UseItem("ATK", 5, 30);
            hero.UseItem("DEF", 5, 30);
            play.Game.ItemManager().ItemMake("剣", hero.Position);

            play.Day();

            Assert.Equal(2, hero.ItemTimeList().Count);
            Assert.True(Assert.Single(play.Game.ItemManager().ItemList()).Live);
        }

        [Fact]
        public void HeroesReachingTwoDemonsCastleTilesOnOneDayAllWait()
        {
            var play = new Play();
            // The second hero, moving up from (18,3), now reaches a 魔 tile on the same day that
            // the first enters from (17,1).
            play.Map[18, 2, 0].NameChange("魔");
            Unit first = play.Put("勇者1", 17, 1);
            first.Arrow("RIGHT");
            Unit second = play.Put("勇者1", 18, 3);
            second.Arrow("UP");

            play.Day();

            // Both wait in the order they were put, and neither stays among the field units.
            Assert.Equal(new[] { first, second }, play.Game.UnitManager().UnitChargeList());
            Assert.DoesNotContain(first, play.UnitList);
            Assert.DoesNotContain(second, play.UnitList);
        }

        [Fact]
        public void NoGoesBackToTheField()
        {
            var play = new Play("選択");

            play.Frames("686 502 1\n686 502 0\n");

            Assert.Equal("フィールド", play.Game.scene);
        }

        [Fact]
        public void CoffinBringsItsMonsters()
        {
            var play = new Play("魔王城");
            play.Units["ゆうれい"]["出現確率"] = "1";

            play.Day();

            Assert.Contains(play.UnitList, u => u.Name == "ゆうれい" && u.Position == new Vector3(3, 12, 1));
        }

        [Fact]
        public void ResurrectedUnitStaysOnTheMap()
        {
            var play = new Play();
            play.Units["ゆうれい"]["特技2確率"] = "1";
            Unit ghost = play.Put("ゆうれい", 5, 8);
            // 100 damage kills the ghost, and its second skill fires at rate 1; the test expects
            // it back at full HP, with the gold still at the 200 a game starts with.
            ghost.Damage(100);

            play.Day();

            Assert.Contains(ghost, play.UnitList);
            Assert.True(ghost.Live);
            Assert.Equal(ghost.Mhp, ghost.Hp);
            Assert.Equal(200, play.Game.gold);
        }

        [Fact]
        public async Task BlockedFallWaitsForTheNextDay()
        {
            var play = new Play("魔王城");
            play.Map[5, 3, 1].NameChange("落");
            Unit faller = play.Put("まおう", 5, 3, 1);
            Unit below = play.Put("まおう", 5, 8, 1);
            play.Put("勇者1", 10, 18, 1);

            // The day runs on another task, so a day that never ends fails after five seconds
            // instead of hanging the run.
            Task day = Task.Run(play.Day);
            Assert.Same(day, await Task.WhenAny(day, Task.Delay(5000)));
            // (5,8,1), five rows down, holds the other まおう, so the faller stays on the 落 tile.
            Assert.Equal(new Vector3(5, 3, 1), faller.Position);

            play.UnitList.Remove(below);
            play.Day();
            Assert.Equal(new Vector3(5, 8, 1), faller.Position);
        }

        [Fact]
        public void EmptyCastleTakesTheViewBackToTheField()
        {
            var play = new Play("魔王城");

            play.Day();

            Assert.Equal("フィールド", play.Game.scene);
        }
    }
}
