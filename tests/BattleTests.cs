/*
 * Drives whole battles through the Game helpers: each fact boots a fresh game, enters a level,
 * then acts with pointer drags or with Arrive, which hands units straight to a base, and advances
 * time with Tick before checking base owners and counts, units still on the way and panel widgets.
 * Bases are looked up by their 1-based index; in level 1 base 1 starts as the player's with 200,
 * base 2 is the robot's, and bases 3 and 4 have no owner. One Tick is one frame, and the boost
 * fact ties 250 frames to five seconds, so 50 frames make a second.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static VirusGame.Tests.Game;

namespace VirusGame.Tests
{
    public class BattleTests
    {
        const string Panel = "VirusGamePanel(Clone)/";
        const string Win = Panel + "GameOverPanel/Win";
        const string Lost = Panel + "GameOverPanel/Lost";

        /// <summary>
        /// Read again from base 2's owner on every use, so once base 2 changes hands it no longer
        /// names the robot; facts that need the robot after that keep it in a local first.
        /// </summary>
        static int Robot => Base(2).userId;
        static PlayerInfo Player => Playing.GetPlayer(User.PlayerID);
        /// <summary>
        /// Counts entries in the units panel's list of owner ids that equal uid, so 0 means nothing
        /// of that owner is on the way and a send from two bases gives 2.
        /// </summary>
        static int UnitsOf(int uid) => SimpleSingleton<VirusApp>.Instance.VirusUnitsPanelScript.GetAllUserid().Count(id => id == uid);

        /// <summary>Level 1 with the robot kept too weak to send anything.</summary>
        static void QuietBattle()
        {
            Battle();
            Base(2).Count = 10;
        }

        static void Arrive(int target, int from, int uid, int count)
        {
            // Delivers the units to the target base at once, as if they had walked from base from,
            // so the fight's result can be checked right after the call.
            Base(target).NewUnitsArrival(new VirusUnitsInfo { UserId = uid, Index = from, Count = count });
        }

        static void TickUntil(System.Func<bool> done, int most)
        {
            // Stops as soon as done holds or after most frames; the assert after the loop turns a
            // timeout into a failure rather than a silent pass.
            for (int i = 0; i < most && !done(); i++) Tick(1);
            Assert.True(done());
        }

        [Fact]
        public void LevelOpensWithItsBasesAndEachSecondHeldBasesBreed()
        {
            QuietBattle();
            Assert.Equal(4, Playing.AllVirusBases.Count);
            Assert.Equal((User.PlayerID, 200), (Base(1).userId, Base(1).Count));
            Assert.NotNull(SimpleSingleton<VirusRobotManager>.Instance.GetIsRobot(Robot));
            Assert.NotEqual(Base(1).CorIndex, Base(2).CorIndex);
            Assert.Equal((-1, -1), (Base(3).userId, Base(4).userId));
            Assert.Equal("Lv: 1", Text(Panel + "lvTxt"));
            // A count set above 200 drops rather than grows: 250 reads 249 after 49 frames, when
            // the clock shows one second, while the unowned base 3 stays at 0.
            Base(1).Count = 250;
            Tick(49);
            Assert.Equal(("00:00:01", 249, 0), (Text(Panel + "timeimg/txt"), Base(1).Count, Base(3).Count));
            Base(1).Count = 100;
            Tick(100);
            Assert.Equal(102, Base(1).Count);
            Tick(50);
            Assert.Equal(104, Base(1).Count);
        }

        [Fact]
        public void DragSendsHalfWhichTakesTheNeutralBase()
        {
            QuietBattle();
            // Pressing on base 1 and releasing on base 4 sends half of its 200, leaving 100.
            Drag(At(1), At(4));
            Assert.Equal(100, Base(1).Count);
            Assert.True(UnitsOf(User.PlayerID) > 0);
            TickUntil(() => UnitsOf(User.PlayerID) == 0, 500);
            Assert.Equal(User.PlayerID, Base(4).userId);
            Assert.Equal(Base(1).CorIndex, Base(4).CorIndex);
            // 100 units into the unowned base leave it at 100 or a little more, the margin
            // allowing for breeding between capture and the check; the base also takes base 1's
            // colour.
            Assert.InRange(Base(4).Count, 100, 105);
        }

        [Fact]
        public void SelectionSendsFromEveryChosenBaseAndReleaseOnGroundSendsNothing()
        {
            QuietBattle();
            Base(4).ChangeUser(Player, 40);
            Playing.ChangeHaveBase(User.PlayerID, Base(4), true);
            // Releasing on empty ground sends nothing and clears the choice: no chosen bases
            // remain and base 1's ring is hidden.
            Drag(At(1), Vector2.zero);
            Assert.Equal((200, 40, 0), (Base(1).Count, Base(4).Count, UnitsOf(User.PlayerID)));
            Assert.False(Playing.IsChoose);
            Assert.Empty(Playing.EnterVirusBases);
            Assert.False(Shown(Panel + "VirusPanel/VirusBase(Clone)[1]/ring"));
            // Pressing on base 1, passing over base 4 and releasing on base 3 sends from both
            // chosen bases, so two groups of the player's units set out, base 1 drops to 100, and
            // no target is left afterwards.
            Drag(At(1), At(4), At(3));
            Assert.Equal((100, 21, 2), (Base(1).Count, Base(4).Count, UnitsOf(User.PlayerID)));
            Assert.Null(Playing.TargetVirus);
        }

        [Fact]
        public void BaseLeftAndReenteredDuringADragSendsAndIsThenDeselected()
        {
            QuietBattle();
            // Leaving base 1 and coming back over it in one drag keeps it chosen, so releasing on
            // base 3 still sends from it, then hides its ring and line.
            Drag(At(1), Vector2.zero, At(1), Vector2.zero, At(3));
            Assert.NotNull(Find(Panel + "VirusUnitsPanel/Units_1"));
            Assert.False(Shown(Panel + "VirusPanel/VirusBase(Clone)[1]/ring"));
            Assert.False(Shown(Panel + "VirusPanel/VirusBase(Clone)[1]/line"));
        }

        [Fact]
        public void UnitsWalkAroundABaseInTheirWay()
        {
            LoggedIn();
            // LevelInfoList is 0-based, so index 2 loads the third listed level, which has a base
            // 5; the loop keeps the smallest distance any walking unit of the player comes to it.
            SimpleSingleton<VirusApp>.Instance.VirusStartGameScripts.LoadGamePanel(SimpleSingleton<VirusData>.Instance.LevelInfoList[2]);
            Base(2).Count = 10;
            Base(4).ChangeUser(Player, 100);
            Playing.ChangeHaveBase(User.PlayerID, Base(4), true);
            Drag(At(4), At(3));
            float nearest = float.MaxValue;
            while (UnitsOf(User.PlayerID) > 0)
            {
                Tick(1);
                foreach (var unit in Find(Panel + "VirusUnitsPanel/Units_1").transform.GetComponentsInChildren<Transform>(false).Where(t => t.name.StartsWith("VirusUnits-Item")))
                {
                    nearest = System.Math.Min(nearest, Vector3.Distance(unit.position, Base(5).transform.position));
                }
            }
            // Units neither walk through base 5 nor swing far out: the closest any came must lie
            // between 140 and 200, and they still take base 3.
            Assert.InRange(nearest, 140, 200);
            Assert.Equal(User.PlayerID, Base(3).userId);
        }

        [Fact]
        public void ArrivalsFightWithStrengthAgainstDefenceAndTakeTheBase()
        {
            QuietBattle();
            var robot = Playing.GetPlayer(Robot);
            Base(2).Count = 10;
            // With default stats 4 arrivals remove 4 of the 10 defenders, leaving 6; at strength
            // 11, 5 more arrivals leave 1.
            Arrive(2, 1, User.PlayerID, 4);
            Assert.Equal(6, Base(2).Count);
            Player.Strength = 11;
            Arrive(2, 1, User.PlayerID, 5);
            Assert.Equal(1, Base(2).Count);
            (robot.Defense, Base(2).Count) = (51, 50);
            Arrive(2, 1, User.PlayerID, 50);
            Assert.Equal(10, Base(2).Count);
            (robot.Defense, Base(2).A_Type) = (6, AttributeType.Defense);
            Arrive(2, 1, User.PlayerID, 10);
            Assert.Equal(0, Base(2).Count);
            (Base(1).A_Type, Base(2).Count) = (AttributeType.Strength, 10);
            // Against 10 defenders, 9 arrivals from a strength-type base leave 1, and the robot
            // keeps the base.
            Arrive(2, 1, User.PlayerID, 9);
            Assert.Equal(1, Base(2).Count);
            Assert.Equal(Robot, Base(2).userId);
            // 4 more against that 1 capture it: the 3 left over become the player's count, in base
            // 1's colour, and the isme marker shows.
            Arrive(2, 1, User.PlayerID, 4);
            Assert.Equal((User.PlayerID, 3, Base(1).CorIndex), (Base(2).userId, Base(2).Count, Base(2).CorIndex));
            Assert.True(Shown(Panel + "VirusPanel/VirusBase(Clone)[2]/isme"));
        }

        [Fact]
        public void RobotsGetStatsByLevelAndAColourNoOneHas()
        {
            LoggedIn();
            SimpleSingleton<VirusApp>.Instance.VirusStartGameScripts.LoadGamePanel(SimpleSingleton<VirusData>.Instance.LevelInfoList[10]);
            // Level 11 holds four players whose colours all differ and lie in 1 to 5.
            var colours = Playing.PlayerInfoDic.Values.Select(p => p.Cor).ToList();
            Assert.Equal(4, colours.Distinct().Count());
            Assert.All(colours, c => Assert.InRange(c, 1, 5));
            SimpleSingleton<VirusPlayingData>.Instance = new VirusPlayingData();
            var manager = SimpleSingleton<VirusRobotManager>.Instance;
            // Robot strength by level: levels 1, 5, 7, 31 and 12 give 1, 2, 2, 8 and 4.
            Assert.Equal(new[] { 1, 2, 2, 8, 4 }, new[] { 1, 5, 7, 31, 12 }.Select(level => manager.GetRobot(level).Info.Strength));
        }

        [Fact]
        public void RobotSendsToAnEmptyBaseAndIsDoneWhenThePlayerTakesItsLastBase()
        {
            // Unlike QuietBattle the robot base is not cut, so after 50 frames base 2 is down to
            // 100 and robot units are on the way.
            Battle();
            int robotId = Robot;
            Tick(50);
            Assert.Equal(100, Base(2).Count);
            Assert.True(UnitsOf(robotId) > 0);
            // Base 2 is cut to 1 so that one later arrival can take it; the robot's units land on
            // base 3 or 4, whichever it aimed at.
            Base(2).Count = 1;
            TickUntil(() => UnitsOf(robotId) == 0, 500);
            int taken = Base(3).userId == robotId ? 3 : 4;
            Assert.Equal(robotId, Base(taken).userId);
            var robot = SimpleSingleton<VirusRobotManager>.Instance.GetIsRobot(robotId);
            // Losing a base while still holding base 2 leaves the robot live; taking base 2 as
            // well, its last, ends it.
            Arrive(taken, 1, User.PlayerID, 400);
            Assert.True(robot.IsLive);
            Arrive(2, 1, User.PlayerID, 400);
            Assert.False(robot.IsLive);
        }

        [Fact]
        public void TakingTheRobotsLastBaseWinsAndSavesThePass()
        {
            QuietBattle();
            // Half of 200 sent at base 2, which QuietBattle cut to 10, takes the robot's only base
            // and wins.
            Drag(At(1), At(2));
            TickUntil(() => Shown(Win + "/result"), 600);
            Assert.False(Shown(Lost));
            int time = Playing.UseTime;
            Assert.Equal("关卡 #1", Text(Win + "/result/Level"));
            // UseTime counts seconds, shown as 00:MM:SS, and the score is 360000 divided by it
            // with integer division: 33 seconds read 00:00:33 and score 10909.
            Assert.Equal($"00:{time / 60:D2}:{time % 60:D2}", Text(Win + "/result/time"));
            Assert.Equal((360000 / time).ToString(), Text(Win + "/result/score"));
            Assert.Equal(Text(Win + "/result/score"), Text(Win + "/result/maxScore"));
            // The pass record is saved as JSON in PassLevelInfo.txt, and the win brings the player
            // to level 2 with 2 attribute points.
            Assert.Contains("{\"Level\":1,\"UseTime\":\"" + Text(Win + "/result/time") + "\"", Read("PassLevelInfo.txt"));
            Assert.Equal((2, 2), (User.Count, User.PlayerLv));
            // Running the game-over check again after the win does not show the lost panel.
            Playing.CheckGameOver("again", true);
            Assert.False(Shown(Lost));
            string timeText = Text(Win + "/result/time");
            // The level list then shows the saved time on level 1 and opens level 2; booting on
            // the same folder keeps level, points and the pass record.
            Click(Win + "/ToPassPanel");
            Assert.Equal(timeText, Text(Content + "/LvItem(Clone)[1]/win/Time"));
            Assert.True(Shown(Content + "/LvItem(Clone)[2]/play"));
            Boot(Dir);
            Assert.Equal((2, 2), (User.Count, User.PlayerLv));
            Assert.Equal(1, SimpleSingleton<VirusData>.Instance.PassLevelDic[1].Level);
        }

        [Fact]
        public void LosingTheLastBaseWithNoUnitsOnTheWayLoses()
        {
            QuietBattle();
            Drag(At(1), At(3));
            // Base 1 falls while the player's units are still walking to base 3, which is not yet
            // a loss.
            Arrive(1, 2, Robot, 500);
            Assert.False(Shown(Panel + "GameOverPanel"));//结果出来前结算面板关着
            TickUntil(() => UnitsOf(User.PlayerID) == 0, 500);
            // Once those units have taken base 3, losing it too leaves the player nothing and
            // shows the lost panel, not the win one.
            Arrive(3, 2, Robot, 500);
            Assert.True(Shown(Lost));
            Assert.False(Shown(Win));
        }

        [Fact]
        public void ResultButtonsStartAFreshBattleOrGoBackToTheMenus()
        {
            QuietBattle();
            Drag(At(1), At(2));
            TickUntil(() => Shown(Win + "/result"), 600);
            // Next level costs one stamina, 5 having become 3 over two levels, and starts clean:
            // clock at 0, level 2's 5 bases, one robot, no unit panel, a single game panel and no
            // chosen bases.
            Click(Win + "/NextLevel");
            Assert.Equal("Lv: 2", Text(Panel + "lvTxt"));
            Assert.Equal(3, User.Tili);
            Assert.Equal((0, 5, 1), (Playing.UseTime, Playing.AllVirusBases.Count, SimpleSingleton<VirusRobotManager>.Instance.VirusRobotDic.Count));
            Assert.Null(Find(Panel + "VirusUnitsPanel/Units_1"));
            Assert.Null(Find("VirusGamePanel(Clone)[2]"));
            Assert.Empty(Playing.EnterVirusBases);
            Arrive(1, 2, Robot, 500);
            // Playing again after a loss stays on level 2, costs another stamina and restarts the
            // clock.
            Click(Lost + "/GameAgain");
            Assert.Equal(("Lv: 2", 2, 0), (Text(Panel + "lvTxt"), User.Tili, Playing.UseTime));
            // Return removes the game panel and shows the main menu; a loss reached from the level
            // list can instead go to the attribute panel, again removing the game panel.
            Click(Panel + "return");
            Assert.Null(Find("VirusGamePanel(Clone)"));
            Assert.True(Shown("VirusMainPanel"));
            Click("VirusMainPanel/PassBtn");
            Click(Content + "/LvItem(Clone)[1]");
            Arrive(1, 2, Robot, 500);
            Click(Lost + "/ToAttributePanel");
            Assert.True(Shown("VirusMainPanel/AttributePanel"));
            Assert.Null(Find("VirusGamePanel(Clone)"));
        }

        [Fact]
        public void BoostsRaiseAnAttributeForFiveSecondsAndCoolDownForSixty()
        {
            LoggedIn();
            (User.Defense, User.Speed, User.Breed, User.Strength) = (10, 20, 30, 40);
            Click("VirusMainPanel/PassBtn");
            Click(Content + "/LvItem(Clone)[1]");
            Base(2).Count = 10;
            foreach (var boost in new[] { "defense", "speed", "breed", "strength" })
            {
                Click(Panel + boost + "/" + boost + "Btn");
                Click("NoticePanel/main/bg/btn_sure");
            }
            Assert.Equal((13, 26, 39, 52), (Player.Defense, Player.Speed, Player.Breed, Player.Strength));
            // After 250 frames, five seconds, all four are back, and the defence mask is about 55
            // of 60 seconds full, near 0.917.
            Tick(250);
            Assert.Equal((10, 20, 30, 40), (Player.Defense, Player.Speed, Player.Breed, Player.Strength));
            Assert.InRange(Widget<UnityEngine.UI.Image>(Panel + "defense/defenseBtnMask").fillAmount, 0.9f, 0.93f);
            // At 2950 frames, 59 seconds, the mask still shows; by 3050, 61 seconds, both masks
            // checked are gone.
            Tick(2700);
            Assert.True(Shown(Panel + "defense/defenseBtnMask"));
            Tick(100);
            Assert.False(Shown(Panel + "defense/defenseBtnMask"));
            Assert.False(Shown(Panel + "strength/strengthBtnMask"));
        }
    }
}
