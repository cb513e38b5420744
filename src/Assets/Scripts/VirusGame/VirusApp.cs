/*
 * Plain holder of cross-script references, reached through SimpleSingleton<VirusApp>.Instance.
 * Each field stays null until its script has assigned itself, so callers must not read a field
 * before that script has woken.
 */
namespace VirusGame
{
    /// <summary>
    /// 各界面、管理脚本的全局引用，由各脚本在Awake中注册
    /// </summary>
    public class VirusApp
    {
        public VirusStartGame VirusStartGameScripts;
        public VirusMainPanel VirusMainPanelScripts;
        public VirusLoginPanel VirusLoginPanelScripts;
        public VirusGamePanel VirusGamePanelScripts;
        public VirusPanel VirusPanelScript;
        public VirusUnitsPanel VirusUnitsPanelScript;
        public AttributePanel AttributePanelScripts;
        public RankPanel RankPanelScripts;
        public NoticePanel NoticePanel;
        public LevelManager LevelManagerScript;
        public PassLevelMananger PassLevelManangerScript;
        public TimeManager TimeManagerScript;
        public ImageTools imageTools;
    }
}
