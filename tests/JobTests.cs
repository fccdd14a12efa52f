/*
 * Runs each job of the game through the DxLib stub and reads back what it prints. Play.Frames
 * feeds mouse lines "X Y BUTTONS [FRAMES]", one per frame or held for a count, while Play.Day runs
 * only the frame that ends a day. Texts drawn in one frame come back joined by " | ", so a text
 * the game draws in pieces shows a bar inside it. Mouse points on the map in these tests are 29 +
 * 24 × the cell index, so (149, 221) is cell (5, 8) and (77, 437) is cell (2, 17).
 */
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;

namespace king.Tests
{
    /// <summary>One test for each job of the game, as Game.Run joins its parts.</summary>
    public class JobTests
    {
        [Fact]
        public void Start_MainRunsTheFrameLoopUntilTheWindowCloses()
        {
            MethodInfo main = typeof(Game).Assembly.EntryPoint;

            // Empty input closes the window on the first ProcessMessage, so only the title is
            // printed.
            Assert.Equal("title: king", Play.Output("", () => main.Invoke(null, null)).Trim());
            // An idle frame, then a right click that, as in the Opening test, ends the opening,
            // then 40 idle frames on the field.
            string shown = Play.Output("0 0 0\n0 0 2\n0 0 0 40\n", () => main.Invoke(null, null));
            Assert.Contains("music: ./Sound/field.wav", shown);
            Assert.Contains("DAY 1 | SLOW | GOLD 200", shown);
        }

        [Fact]
        public void Opening_ShowsALinePerLeftClickAndARightClickSkipsToTheField()
        {
            var play = new Play("オープニング");

            // The first line must appear alone, with a newline after it, before the left click
            // adds the second; the right click then skips the rest, so the third line never shows.
            string shown = play.Frames("0 0 0 31\n0 0 0\n0 0 1\n0 0 0\n0 0 2\n0 0 0\n");

            int first = shown.IndexOf("大臣「勇者よ　よくぞ　まいった」\n");
            Assert.True(first >= 0);
            Assert.True(shown.IndexOf("まいった」 | 大臣「まおうが　東の城に　すみついておる」") > first);
            Assert.DoesNotContain("しめしてくださる", shown);
            Assert.Contains("music: ./Sound/field.wav", shown);
            Assert.Equal("フィールド", play.Game.scene);
        }

        [Fact]
        public void Days_PassEveryFramesOfTheSpeedAndAHeroAppearsAtTheCastle()
        {
            var play = new Play();

            string shown = play.Frames("0 0 0 60\n");

            Assert.Contains("DAY 2 | SLOW | GOLD 200", shown);
            Assert.DoesNotContain("DAY 3", shown);
            Assert.Contains(play.UnitList, u => u.Camp == "me");
        }

        [Fact]
        public void Speed_ButtonSetsTheSpeed()
        {
            var play = new Play();

            play.Frames("680 222 1\n680 222 0\n");

            Assert.Equal("FAST", play.Game.speed);
        }

        [Fact]
        public void ItemPalette_HoverShowsTextAndPriceAndAClickSelects()
        {
            var play = new Play();

            string shown = play.Frames("584 174 0\n584 174 1\n584 174 0\n");

            // The palette text comes back as two strings, with the price 50 drawn after it.
            Assert.Contains("しばらく　こうげ | きが上がる50", shown);
            Assert.Equal("剣", play.Game.ItemManager().SelectItem);
        }

        [Fact]
        public void PlacingAndDeleting_CostTheItemsPrices()
        {
            var play = new Play();

            // Press-release pairs on cell (2,17), on the palette at (630, 198), on (2,17) again
            // and on cell (3,17); gold shows 190 on the way and ends at 185, with only the 上矢印
            // left on (2,17,0).
            string shown = play.Frames("77 437 1\n77 437 0\n630 198 1\n630 198 0\n77 437 1\n77 437 0\n101 437 1\n101 437 0\n");

            Assert.Contains("GOLD 190", shown);
            Assert.Equal(185, play.Game.gold); // 削除 on an empty cell costs nothing
            Item placed = Assert.Single(play.Game.ItemManager().ItemList());
            Assert.Equal("上矢印", placed.Name);
            Assert.Equal(new Vector3(2, 17, 0), placed.Position);
            Assert.False(placed.Live);
        }

        [Fact]
        public void ItemsOnHeroes_SwordAddsAttackAndIsUsedUp()
        {
            var play = new Play();
            Unit hero = play.Boxed();
            play.Game.ItemManager().ItemMake("剣", hero.Position);

            play.Day();

            // The hero's attack of 8 gains the sword's 5.
            Assert.Equal(8 + 5, hero.Atk);
            Assert.Empty(play.Game.ItemManager().ItemList());
        }

        [Fact]
        public void HoverInformation_ShowsUnitTileAndKing()
        {
            var play = new Play();
            play.Put("勇者1", 5, 8);

            string shown = play.Frames("149 221 0\n77 437 0\n560 60 0\n");

            Assert.Contains("レベル 0 | HP 30/30 | こうげき 8 | ぼうぎょ 3 | ふつうの勇者", shown);
            Assert.Contains("くさはら　アイテ | ムを置ける", shown);
            Assert.Contains("わしじゃ", shown);
        }

        [Fact]
        public void EnteringTheCastle_HeroWaitsAndComesInAtTheGateAfterYes()
        {
            var play = new Play();
            Unit hero = play.Put("勇者1", 17, 1);
            hero.Arrow("RIGHT");

            play.Day();
            Assert.Equal("選択", play.Game.scene);
            Assert.Same(hero, Assert.Single(play.Game.UnitManager().UnitChargeList()));
            Assert.DoesNotContain(hero, play.UnitList);

            string shown = play.Frames("566 502 0\n566 502 1\n566 502 0\n");
            Assert.Contains("勇者が　まおうの城に　着いた | 城の中を　見ますか？", shown);
            Assert.Equal("魔王城", play.Game.scene);

            play.Game.day = 10;
            play.Day();
            Assert.Equal(1, play.Game.drawmap);
            Assert.Equal(new Vector3(10, 18, 1), hero.Position);
        }

        [Fact]
        public void InsideTheCastle_HeroFallsFiveRowsThroughAHiddenPit()
        {
            var play = new Play("魔王城");
            play.Map[5, 3, 1].NameChange("穴");
            // Moving right puts the hero on the pit at (5,3,1); it drops five rows to (5,8,1), and
            // the pit then shows as 落.
            Unit hero = play.Put("勇者1", 4, 3, 1);
            hero.Arrow("RIGHT");

            play.Day();

            Assert.Equal(new Vector3(5, 8, 1), hero.Position);
            Assert.Equal("落", play.Game.Map(new Vector3(5, 3, 1)).name);
            Assert.Contains("落とし穴音", play.Game.SoundManager().SoundTask());
        }

        [Fact]
        public void Skills_FatalBlowDoublesAttack()
        {
            var play = new Play();
            play.Units["勇者2"]["特技確率"] = "1";
            play.Units["勇者2"]["特技2確率"] = "0";
            play.Put("勇者2", 5, 8);
            Unit wolf = play.Put("おおかみ", 6, 8);

            play.Day();

            // 勇者2 has attack 9 and the wolf has 20 HP and defence 3, so the doubled blow leaves 20
            // − (18 − 3) = 5.
            Assert.Equal(20 - (9 * 2 - 3), wolf.Hp);
        }

        [Fact]
        public void Ending_WritesClearFileShowsTheEndWindowAndPlaysTheEnding()
        {
            var play = new Play("魔王城");
            play.UnitList.Find(u => u.Name == "まおう").Damage(1000);

            play.Day();
            Assert.Equal("エンディング", play.Game.scene);
            // The file holds 700 gold against the 200 a game starts with, and it is read from the
            // working directory.
            Assert.Equal(new[] { "クリア日数：0日", "所持金：＄700", "死んだ勇者：0人", "倒した敵：1匹", "" },
                File.ReadAllLines("clear.txt"));

            // An idle frame, a left click, then 220 idle frames: the end window appears before the
            // ending music starts.
            string shown = play.Frames("0 0 0\n0 0 1\n0 0 0 220\n");
            int window = shown.IndexOf("まおうを　たおした");
            Assert.True(window >= 0);
            Assert.True(shown.IndexOf("music: ./Sound/ending.wav") > window);
            Assert.Contains("王様「よくぞ　まおうを　たおした」", shown);
        }

        [Fact]
        public void Sound_EachNamePlaysOnceAFrame()
        {
            var sound = new SoundPlayer();
            sound.SoundManager().SoundPlay("削除音");
            sound.SoundManager().SoundPlay("削除音");
            sound.SoundManager().SoundPlay("フィールド");

            string played = Play.Output("", sound.SoundPlay);

            // The second 削除音 adds no second line, 255 is the volume that LoadSoundMem sets in the
            // DxLib stub, and SoundPlay leaves the task list empty.
            Assert.Equal("sound: ./Sound/delete.wav 255\nmusic: ./Sound/field.wav\n", played);
            Assert.Empty(sound.SoundManager().SoundTask());
        }
    }
}
