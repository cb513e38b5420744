/*
 * Boots on an empty folder and checks the first start: the login panel shows, all 205 levels are
 * loaded and default volumes are written. Logging in then takes 99 frames before the main panel
 * shows a guest name, level 1 and 5 stamina, and the account is saved only in encrypted form.
 */
using System.IO;
using GarleTix;
using VirusGame;
using Xunit;
using static VirusGame.Tests.Game;

namespace VirusGame.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOnEmptyFolderShowsLoginWithEveryLevelLoaded()
        {
            Boot();
            Assert.True(Shown("VirusLoginPanel/loginBtn"));
            Assert.False(Shown("VirusMainPanel"));
            Assert.False(Shown("NoticePanel/main"));
            Assert.Equal(205, SimpleSingleton<VirusData>.Instance.LevelInfoList.Count);
            Assert.Equal(205, SimpleSingleton<VirusData>.Instance.LevelInfoList[204].level);
            Assert.Equal(4, SimpleSingleton<VirusData>.Instance.LevelInfoList[0].VirusBaseList.Count);
            Assert.Equal("100,100", Read("music.txt"));
        }

        [Fact]
        public void LoginWritesEncryptedAccountAndShowsGuestOnMainPanel()
        {
            Boot();
            Click("VirusLoginPanel/loginBtn");
            Assert.False(Shown("VirusLoginPanel/loginBtn"));
            Tick(98);
            Assert.False(Shown("VirusMainPanel"));
            Tick(1);
            Assert.True(Shown("VirusMainPanel"));
            Assert.False(Shown("VirusLoginPanel"));
            Assert.Matches("^游客[0-9]{5}$", Text("VirusMainPanel/userName"));
            Assert.Equal("Lv: 1", Text("VirusMainPanel/lv"));
            Assert.Equal("体力: 5", Text("VirusMainPanel/tili"));
            var token = Read("virusToken.txt");
            // The token file holds encrypted text; decrypting it with AESHelper.key gives JSON
            // carrying the player's id.
            Assert.DoesNotContain("PlayerID", token);
            Assert.Contains("\"PlayerID\":" + User.PlayerID, AESHelper.Decrypt(token, AESHelper.key));
        }
    }
}
