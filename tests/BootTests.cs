/*
 * Checks the state reached after booting: every data table is filled, the version and frame rate
 * are set, and texts are converted into the active language. The tests read Data at once, so the
 * scene is already booted when they start. They call Load() again after changing the culture or
 * system language, so later asserts see a fresh load.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BootTests : SceneTest
{
    [Fact]
    public void Boot_loads_every_table_and_takes_the_default_boss_from_the_first_stage()
    {
        Assert.Equal("1.0.0", Data.gameInfo.gameVersion);
        Assert.All(new[] { Data.names.Count, Data.descriptions.Count, Data.terms.Count, Data.finalAction.Count, Data.bomb.Count,
            Data.bullet.Count, Data.move.Count, Data.patterns.Count, Data.enemy.Count, Data.shot.Count, Data.bossInfo.Count,
            Data.dress.Count, Data.stageInfo.Count, Data.item.Count, AchievementManager.instance.achievement.Count }, n => Assert.True(n > 0));
        // The default boss is taken from the first stage, which is boss001 here.
        Assert.Equal("boss001", Data.currentBossID);
        Assert.Equal(100, Application.targetFrameRate);
        Assert.Equal("FA001", Data.finalAction["FA001"].faImage.name);
        Assert.DoesNotContain("Error", output.ToString());

        var culture = CultureInfo.CurrentCulture;
        // French writes decimals with a comma, so defaultHit still reading 0.05 shows numbers are
        // parsed independent of culture; the finally block restores the culture for later tests.
        CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
        try
        {
            Load();
            Assert.Equal((0.05f, "fr-FR"), (Data.gameInfo.defaultHit, CultureInfo.CurrentCulture.Name));
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Theory]
    [InlineData(SystemLanguage.Korean, LANGUAGE.KOREAN, "KR")]
    [InlineData(SystemLanguage.Japanese, LANGUAGE.JAPANESE, "JP")]
    [InlineData(SystemLanguage.Unknown, LANGUAGE.ENGLISH, "EN")]
    public void Language_follows_the_system_language(SystemLanguage system, LANGUAGE language, string active)
    {
        // Unknown falls back to English, with the EN column active.
        Application.systemLanguage = system;
        Load();
        Assert.Equal(language, Data.gameInfo.language);
        Assert.Equal(active, Data.localization.activeLanguage);
    }

    [Fact]
    public void TextConverter_turns_keys_into_the_language_and_back_on_disable()
    {
        Application.systemLanguage = SystemLanguage.Japanese;
        Load();
        var panel = new GameObject("Panel");
        panel.SetActive(false);
        // Keys take the Table=key form; an unknown key and text without '=' must stay unchanged.
        string[] keys = { "Terms=stageFail", "Names=FA001", "Descs=FA001", "Coins=total", "Infos=gameVersion", "Terms=noSuchKey", "plain" };
        var texts = keys.Select(k => { var t = new GameObject(k).AddComponent<Text>(); t.text = k; t.transform.SetParent(panel.transform); return t; }).ToArray();
        panel.AddComponent<TextConverter>();
        Data.totalCoin = 120;

        // Activating runs the conversion: Coins shows totalCoin and Infos prefixes the version
        // with V.
        panel.SetActive(true);
        Assert.Equal(new[] { Data.terms["stageFail"].text_j, Data.names["FA001"].text_j, Data.descriptions["FA001"].text_j,
            "120", "V 1.0.0", "Terms=noSuchKey", "plain" }, texts.Select(t => t.text));
        Assert.Contains("\n", texts[2].text);

        panel.SetActive(false);
        // Disabling puts every original key back, whether it was converted or not.
        Assert.Equal(keys, texts.Select(t => t.text));
    }
}
