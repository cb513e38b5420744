/*
 * Checks the main menu panels through clicks, and what each of them saves by booting again on the
 * same folder: stamina and its daily refill, the level list, attribute points and reset points,
 * the rank list, the monthly sign calendar, volumes, user info, help and the notice panel. Each
 * fact starts from LoggedIn and reads values from User, widget texts, saved files and the
 * decrypted account token.
 */
using System;
using System.IO;
using GarleTix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static VirusGame.Tests.Game;

namespace VirusGame.Tests
{
    public class MenuTests
    {
        const string Attr = "VirusMainPanel/AttributePanel/";
        const string Sign = "VirusMainPanel/SignPanel/";
        const string Info = "VirusMainPanel/UserInfoPanel/";

        [Fact]
        public void SecondStartKeepsTheAccountAndANewDayRefillsStamina()
        {
            LoggedIn();
            int id = User.PlayerID, cor = User.Cor;
            User.Tili = 3;
            User.ResetCount = 2;
            User.headUrl = "head.png";
            AccountManager.SaveAccountInfo();
            Boot(Dir);
            Assert.True(Shown("VirusMainPanel"));
            Assert.False(Shown("VirusLoginPanel"));
            Assert.Equal((id, cor, 3, 2, "head.png"), (User.PlayerID, User.Cor, User.Tili, User.ResetCount, User.headUrl));
            // An old date stored under the tili key makes the next start count a new day,
            // refilling stamina to 5.
            PlayerPrefs.SetString("tili", "2000-01-01");
            Boot(Dir);
            Assert.Equal(5, User.Tili);
            Assert.Equal("体力: 5", Text("VirusMainPanel/tili"));
        }

        [Fact]
        public void LevelListPlaysOnlyTheOpenLevelForOneStamina()
        {
            LoggedIn();
            Click("VirusMainPanel/PassBtn");
            Assert.True(Shown(Content + "/LvItem(Clone)[1]/play"));
            Assert.True(Shown(Content + "/LvItem(Clone)[2]/lock"));
            // The locked level 2 opens nothing; level 1 opens the game panel, and its stamina cost
            // is saved, 4 after a restart.
            Click(Content + "/LvItem(Clone)[2]");
            Assert.Null(Find("VirusGamePanel(Clone)"));
            Click(Content + "/LvItem(Clone)[1]");
            Assert.True(Shown("VirusGamePanel(Clone)"));
            Assert.False(Shown("VirusMainPanel"));
            Boot(Dir);
            Assert.Equal(4, User.Tili);
        }

        [Fact]
        public void WithoutStaminaTheNoticeRunsTheAdForOneMore()
        {
            LoggedIn();
            // With no stamina the level shows the ad question instead; confirming it closes the
            // notice and gives exactly 1.
            User.Tili = 0;
            Click("VirusMainPanel/PassBtn");
            Click(Content + "/LvItem(Clone)[1]");
            Assert.Null(Find("VirusGamePanel(Clone)"));
            Assert.Equal("体力不足，是否观看广告增加体力？", Text("NoticePanel/main/bg/text_content"));
            Click("NoticePanel/main/bg/btn_sure");
            Assert.False(Shown("NoticePanel/main"));
            Assert.Equal(1, User.Tili);
        }

        [Fact]
        public void AttributePointsAreSpentAndTakenBackOnlyWithResetPoints()
        {
            LoggedIn();
            Click("VirusMainPanel/AttributeBtn");
            // The new account's one point goes into speed, 1 to 2; with no points left the other
            // add buttons hide, and with no reset points the sub buttons hide too.
            Click(Attr + "attribute/Speed/AddBtn");
            Assert.Equal((2, 0), (User.Speed, User.Count));
            Assert.Equal("2", Text(Attr + "attribute/Speed/text_num"));
            Assert.False(Shown(Attr + "attribute/Defense/AddBtn"));
            Assert.False(Shown(Attr + "attribute/Speed/SubBtn"));
            // Confirming the reset notice grants one reset point, stored in the encrypted token;
            // taking a point back spends it and returns the attribute point.
            Click(Attr + "attribute/btn_reset");
            Click("NoticePanel/main/bg/btn_sure");
            Assert.Equal(1, User.ResetCount);
            Assert.Contains("\"ResetCount\":1", AESHelper.Decrypt(Read("virusToken.txt"), AESHelper.key));
            Click(Attr + "attribute/Speed/SubBtn");
            Assert.Equal((1, 1, 0), (User.Speed, User.Count, User.ResetCount));
            Boot(Dir);
            Assert.Equal((1, 1, 0), (User.Speed, User.Count, User.ResetCount));
        }

        [Fact]
        public void ResetButtonAsksOnlyWhenMorePointsAreSpentThanResetPoints()
        {
            LoggedIn();
            Click("VirusMainPanel/AttributeBtn");
            Click(Attr + "attribute/btn_reset");
            // Click invokes even a button that isn't interactable, so the checks are that the ad
            // question did not show and that the button is disabled while nothing is spent.
            Assert.NotEqual("确定观看广告获取可以重置的属性点数吗？", Text("NoticePanel/main/bg/text_content"));
            Assert.False(Widget<Button>(Attr + "attribute/btn_reset").interactable);
        }

        [Fact]
        public void AddButtonsHideAtEachAttributeCap()
        {
            LoggedIn();
            (User.Speed, User.Defense, User.Breed, User.Strength, User.Count) = (54, 50, 49, 50, 3);
            Click("VirusMainPanel/AttributeBtn");
            Assert.True(Shown(Attr + "attribute/Speed/AddBtn"));
            Assert.False(Shown(Attr + "attribute/Defense/AddBtn"));
            Assert.True(Shown(Attr + "attribute/Breed/AddBtn"));
            Assert.False(Shown(Attr + "attribute/Strength/AddBtn"));
            Click(Attr + "attribute/Speed/AddBtn");
            Assert.Equal(55, User.Speed);
            Assert.False(Shown(Attr + "attribute/Speed/AddBtn"));
        }

        [Fact]
        public void RankShowsThePlayerWithTheSumOfBestScores()
        {
            LoggedIn();
            // The rank score is the sum of best scores over passed levels, 12000 plus 6000, and
            // only the player is listed.
            File.WriteAllText(Path.Combine(Dir, "VirusInfo", "PassLevelInfo.txt"),
                "[{\"Level\":1,\"UseTime\":\"00:00:30\",\"MaxScore\":12000},{\"Level\":2,\"UseTime\":\"00:01:00\",\"MaxScore\":6000}]");
            Boot(Dir);
            Click("VirusMainPanel/RankBtn");
            Assert.Equal("1", Text("VirusMainPanel/RankPanel/ItemContent/item(Clone)/bg/rank"));
            Assert.Equal(User.PlayerName, Text("VirusMainPanel/RankPanel/ItemContent/item(Clone)/name"));
            Assert.Equal("18000", Text("VirusMainPanel/RankPanel/ItemContent/item(Clone)/score"));
            Assert.Null(Find("VirusMainPanel/RankPanel/ItemContent/item(Clone)[2]"));
        }

        [Fact]
        public void TodaySignsOnceForTheDaysStaminaAndShowsTheReward()
        {
            LoggedIn();
            // The day's award is 5 on days divisible by 5 and 2 otherwise, and other is a
            // different day: day 2 when today is the 1st, day 1 otherwise; on the 15th that is 5
            // and day 1.
            int today = DateTime.Now.Day, award = today % 5 == 0 ? 5 : 2, other = today == 1 ? 2 : 1;
            Click("VirusMainPanel/SignBtn");
            Assert.Equal(DateTime.Now.Year + " 年 " + DateTime.Now.Month + " 月", Text(Sign + "signTime"));
            Click(Sign + "SignContent/" + today);
            Assert.Equal(5 + award, User.Tili);
            Assert.True(Shown(Sign + "SignContent/" + today + "/yes"));
            Assert.Equal("TiLi", Text("VirusMainPanel/GetReceivePanel/content/item(Clone)/name"));
            Assert.Equal(award.ToString(), Text("VirusMainPanel/GetReceivePanel/content/item(Clone)/count"));
            Click("VirusMainPanel/GetReceivePanel/SureBtn");
            Assert.False(Shown("VirusMainPanel/GetReceivePanel"));
            // Signing today again or signing another day adds nothing, and the file ends with the
            // signed day after its last *.
            Click(Sign + "SignContent/" + today);
            Click(Sign + "SignContent/" + other);
            Assert.Equal(5 + award, User.Tili);
            Assert.EndsWith("*" + today, Read("sign.txt"));
            Boot(Dir);
            Assert.Equal(5 + award, User.Tili);
        }

        [Fact]
        public void SignCalendarOfAnotherMonthIsWrittenAnew()
        {
            LoggedIn();
            // As the checks show, sign.txt holds year*month*the month's days*signed days; a file
            // for another month is replaced by the current month with every day listed and none
            // signed, so the count shows 0.
            File.WriteAllText(Path.Combine(Dir, "VirusInfo", "sign.txt"), "2000*1*1_2_3*1_2");
            Click("VirusMainPanel/SignBtn");
            int days = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
            Assert.StartsWith(DateTime.Now.Year + "*" + DateTime.Now.Month + "*1_", Read("sign.txt"));
            Assert.EndsWith("_" + days + "*", Read("sign.txt"));
            Assert.Equal("0", Text(Sign + "signCount/Text"));
        }

        [Fact]
        public void VolumesAreSavedAndReadBackAtTheNextStart()
        {
            LoggedIn();
            Click("VirusMainPanel/SetBtn");
            Widget<Slider>("VirusMainPanel/SetPanel/music/Slider").value = 0.3f;
            Widget<Slider>("VirusMainPanel/SetPanel/effect/Slider").value = 0.5f;
            // Volumes are saved as whole percents, effect first then music: 0.5 and 0.3 give
            // 50,30, and the sliders read them back after a restart.
            Assert.Equal("50,30", Read("music.txt"));
            Boot(Dir);
            Click("VirusMainPanel/SetBtn");
            Assert.Equal(0.3f, Widget<Slider>("VirusMainPanel/SetPanel/music/Slider").value, 2);
            Assert.Equal(0.5f, Widget<Slider>("VirusMainPanel/SetPanel/effect/Slider").value, 2);
        }

        [Fact]
        public void UserInfoRenamesSignsAndPicksAHeadWithinLimits()
        {
            LoggedIn();
            string name = User.PlayerName;
            Click("VirusMainPanel/UserInfoBtn");
            // An empty name and a nine-character name are both refused, leaving the name as it
            // was.
            foreach (var refused in new[] { "", "123456789" })
            {
                Widget<InputField>(Info + "namebg/InputField").text = refused;
                Click(Info + "namebg/sureBtn");
                Assert.Equal(name, User.PlayerName);
            }
            // A quote and a backslash in a name or a sign survive saving and the restart below.
            Widget<InputField>(Info + "namebg/InputField").text = "病\"毒\\王";
            Click(Info + "namebg/sureBtn");
            Assert.Equal("病\"毒\\王", Text("VirusMainPanel/userName"));
            // A 15-character sign is refused, and the sign line keeps the text it showed before.
            Widget<InputField>(Info + "sign/InputField").text = "123456789012345";
            Click(Info + "sign/sureBtn");
            Assert.Equal("什么也没说", Text(Info + "sign"));
            Widget<InputField>(Info + "sign/InputField").text = "say \"hi\"";
            Click(Info + "sign/sureBtn");
            // Turning on head toggle 3 picks head 3 with no sure button.
            Widget<Toggle>(Info + "headPanel/3").isOn = true;
            Assert.Equal("1", Text(Info + "lv"));
            Boot(Dir);
            Assert.Equal(("病\"毒\\王", "say \"hi\"", 3), (User.PlayerName, User.Sign, User.PlayerHead));
        }

        [Fact]
        public void HelpOpensAndClosesAndOnlyTheNoticeSureButtonRunsItsAction()
        {
            LoggedIn();
            Click("VirusMainPanel/HelpBtn");
            Assert.True(Shown("VirusMainPanel/HelpPanel"));
            Click("VirusMainPanel/HelpPanel/BackBtn");
            Assert.False(Shown("VirusMainPanel/HelpPanel"));
            int ran = 0;
            // Cancel and close hide the notice without running its action; only sure runs it, so
            // ran ends at 1.
            foreach (var button in new[] { "bg/btn_cancel", "bg/btn_close", "bg/btn_sure" })
            {
                SimpleSingleton<VirusApp>.Instance.NoticePanel.ShowNotice("问", () => ran++);
                Click("NoticePanel/main/" + button);
                Assert.False(Shown("NoticePanel/main"));
            }
            Assert.Equal(1, ran);
        }
    }
}
