/*
 * Drives one captain through the scene UI: experience raises the level and shows a toast and a
 * badge with the unspent point, and the perks button opens the experience text and then the skill
 * tree. Island expansion bought before the tree is reopened with Show(true) only gives a toast and
 * leaves five build tiles. After that it gives six and spends the point. A save and reload then
 * check that the level and the tiles are kept.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CaptainTests
{
    static void Click(GameObject button)
    {
        button.GetComponent<Button>().onClick.Invoke();
        // Thirty frames follow every click, so whatever the click starts over later frames is done
        // before the next check.
        EngineHost.RunFrames(30);
    }

    static string Toast() { return ToastPanel.activeToastPanel.toastText.text; }

    [Fact]
    public void ExperienceLevelsTheCaptainWhosePointBuysASkillOnlyAtTheGiantsAndTheSkillIsSaved()
    {
        var session = TestScene.Session();
        var scene = TestScene.Visit(session.currentMap.capitalIsland);
        var captain = session.captain;
        var badge = scene.sceneControls.bottomActionMenu.characterPerkButton.GetComponentInChildren<UnspentSkillpointDisplay>();
        // A zero scale is the badge hidden; it is scaled to one once a point is unspent.
        Assert.Equal(Vector3.zero, badge.transform.localScale);
        captain.captainExp.GainExp(260);
        Assert.Equal(1, captain.captainExp.getLevel());
        Assert.Equal("you_feel_stronger_seek_giants", Toast());
        // The perks button's badge shows the unspent point.
        Assert.Equal(Vector3.one, badge.transform.localScale);
        Assert.Equal("1", badge.displayText.text);

        // The perks button shows the level and experience, then the skill tree.
        Click(scene.sceneControls.bottomActionMenu.characterPerkButton.gameObject);
        var info = Object.FindObjectOfType<CharacterInfoMenu>();
        Assert.Equal("139/230", info.expTextExplanation.text);
        Click(info.characterMenu.GetButtonObject(0, 0));
        var expansion = Object.FindObjectsOfType<SkillUpgradeButton>().First(b => b.skill_id == "island_expansion").gameObject;
        Click(expansion);
        Assert.Equal("seek_knowledge_of_giants", Toast());
        Assert.Equal(5, session.GetMaxBuildTiles());
        var tree = scene.sceneControls.characterPerkWindow;
        tree.Close();
        EngineHost.RunFrames(30);

        // At the giants the point is spent, and no point is left for another skill.
        tree.Show(true);
        EngineHost.RunFrames(30);
        Click(expansion);
        Assert.Equal(6, session.GetMaxBuildTiles());
        Assert.Equal("1/1", expansion.GetComponent<SkillUpgradeButton>().levelIndicator.text);
        Assert.Equal(0, captain.GetSparePoints());
        Click(Object.FindObjectsOfType<SkillUpgradeButton>().First(b => b.skill_id == "economical").gameObject);
        Assert.Equal("get_more_experience", Toast());

        Profile.getInstance().Save(true);
        // Setting the private static field to null drops the profile held in memory, so
        // getInstance has to give one built from the save.
        typeof(Profile).GetField("profileInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        var loaded = Profile.getInstance().sessions[0];
        Assert.Equal(1, loaded.captain.captainExp.getLevel());
        Assert.Equal(6, loaded.GetMaxBuildTiles());
        Assert.Null(EngineHost.LastException);
    }
}
