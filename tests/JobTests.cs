/*
 * Checks the puzzle's handlers end to end through Host: the level table read from streaming
 * assets, the save file that holds the highest unlocked level as one int's four bytes, tool
 * choice, painting, winning, reset, previous level, back, saving a board as a new level, music and
 * the mask fade. Fresh sets both static Application paths before building. Started then presses
 * start and lets two seconds run. Letters turns a grid back into the table's letters for
 * comparison. The paths and the engine's lists are static, so each test relies on Fresh or Build
 * to reset them first.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test builds a fresh scene, as example/ does, on a fresh persistent data folder, and drives
// the handlers that its commands call and the engine stand-in's frames.
public class JobTests
{
    /// <summary>
    /// Read once, before any test changes the path, so that Fresh can restore it after the save
    /// test points it at a copy.
    /// </summary>
    static readonly string Shipped = Application.streamingAssetsPath;
    const string Level1 = "nnrnnnnrnnrrrrrnnrnnnnrnn";
    const string Level2 = "yyyybynnnbynnnbynnnbbbbbb";
    const string Empty = "nnnnnnnnnnnnnnnnnnnnnnnnn";
    static readonly Vector3 Left = new Vector3(-1, 0, 0);

    static string SaveFile => Application.persistentDataPath + "/GameData.data";

    static Host Fresh(byte[] save = null)
    {
        // A new temporary folder for each host, so that no save file carries over from one test to
        // the next.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Application.streamingAssetsPath = Shipped;
        if (save != null)
        {
            File.WriteAllBytes(SaveFile, save);
        }
        return Host.Build();
    }

    static Host Started(int saved = 1)
    {
        Host host = Fresh(BitConverter.GetBytes(saved));
        host.game.startSelected();
        host.Run(2);
        return host;
    }

    // A grid in the level table's letters.
    static string Letters(GameObject grid)
    {
        // Row shows '.' for an empty cell while the table writes n, so the dot is swapped before
        // comparing with Level1 and the rest.
        return string.Concat(Enumerable.Range(0, 5).Select(r => Host.Row(grid, r))).Replace('.', 'n');
    }

    [Fact]
    public void LaunchReadsLevelTableAndWritesLevelOne()
    {
        Host host = Fresh();
        Assert.Equal(Level1, AppManager.Instance.GetLevelBegin(1));
        Assert.Equal(Level2, AppManager.Instance.GetLevelBegin(2));
        Assert.Equal("ngnrngggrgngnrnrrrrrngnrn", AppManager.Instance.GetLevelBegin(3));
        Assert.Equal(1, host.game.maxLevel);
        Assert.Equal(BitConverter.GetBytes(1), File.ReadAllBytes(SaveFile));
    }

    [Fact]
    public void StartOpensHighestUnlockedLevel()
    {
        Host host = Fresh(BitConverter.GetBytes(2));
        host.game.startSelected();
        // The mask shows at once, but the panels change only after the two seconds have run.
        Assert.True(host.game.mask.activeSelf);
        host.Run(2);
        Assert.False(host.game.startPanel.activeSelf);
        Assert.True(host.game.gamePanel.activeSelf);
        Assert.Equal(Level2, Letters(host.game.modelManager));
        Assert.False(host.Locked(2));
        Assert.True(host.Locked(3));
    }

    [Fact]
    public void ChooseLevelShowsItsTarget()
    {
        Host host = Started(2);
        host.game.levelSelected(1);
        Assert.Equal(Level1, Letters(host.game.modelManager));
    }

    [Fact]
    public void ChooseToolMovesOnlyItsButtonAndPlaysSetButNotForClear()
    {
        Host host = Fresh();
        gameManager g = host.game;
        g.SetYellow();
        // The chosen button sits one unit left of its rest point; white is the button that
        // SetClear moves.
        Assert.Equal(g.yellowPos.position + Left, g.yellowButton.transform.position);
        Assert.Equal(g.whitePos.position, g.whiteButton.transform.position);
        Assert.Equal("set", host.audio.aud.clip.name);
        // Nulling the clip shows afterwards that SetClear set no sound on it.
        host.audio.aud.clip = null;
        g.SetClear();
        Assert.Equal(g.yellowPos.position, g.yellowButton.transform.position);
        Assert.Equal(g.whitePos.position + Left, g.whiteButton.transform.position);
        Assert.Null(host.audio.aud.clip);
    }

    [Fact]
    public void PaintBlueFillsRowAndColumnWithBlue()
    {
        Host host = Started();
        host.game.SetBlue();
        // Cell 7 is row 1, column 2, and blue fills both: row 1 becomes bbbbb, and column 2 is b
        // in every row.
        host.game.ChangeColor(7);
        Assert.Equal("nnbnnbbbbbnnbnnnnbnnnnbnn", Letters(host.game.cubeManager));
        Assert.Equal("button", host.audio.aud.clip.name);
    }

    [Fact]
    public void WinOpensNextLevelAndSavesIt()
    {
        Host host = Started();
        host.game.SetRed();
        // Cell 12 is the centre, so red fills row 2 and column 2, which is the cross of Level1,
        // and the level is won.
        host.game.ChangeColor(12);
        Assert.True(host.game.mask.activeSelf);
        host.Run(2);
        Assert.Equal(Level2, Letters(host.game.modelManager));
        Assert.Equal(Empty, Letters(host.game.cubeManager));
        Assert.Equal(BitConverter.GetBytes(2), File.ReadAllBytes(SaveFile));

        // Winning the last level in the table unlocks nothing past it.
        host = Started(3);
        host.game.SetGreen();
        // Green at 6 fills row 1 and column 1; then red at 18 fills row 3 and column 3 and paints
        // over the green where they cross, giving gggrg in row 1 as level 3 has.
        host.game.ChangeColor(6);
        host.game.SetRed();
        host.game.ChangeColor(18);
        host.Run(2);
        // Level 3 is the last of the three shipped levels, so the save stays at 3.
        Assert.Equal(BitConverter.GetBytes(3), File.ReadAllBytes(SaveFile));
    }

    [Fact]
    public void ResetEmptiesBoardAndChoosesClear()
    {
        Host host = Started();
        host.game.SetRed();
        host.game.ChangeColor(0);
        host.game.Reset();
        Assert.Equal(Empty, Letters(host.game.cubeManager));
        Assert.True(host.game.isclear);
    }

    [Fact]
    public void PreviousLevelOpensTheOneBeforeOnAnEmptyBoard()
    {
        Host host = Started(2);
        host.game.SetRed();
        host.game.ChangeColor(0);
        // The first call goes from level 2 to level 1 and empties the board; a second call at
        // level 1 stays there.
        host.game.PreviousLevel();
        Assert.Equal(Level1, Letters(host.game.modelManager));
        Assert.Equal(Empty, Letters(host.game.cubeManager));
        host.game.PreviousLevel();
        Assert.Equal(Level1, Letters(host.game.modelManager));
    }

    [Fact]
    public void BackShowsOnlyStartPanelWithLocksUpdated()
    {
        Host host = Fresh(BitConverter.GetBytes(2));
        host.game.Back();
        Assert.True(host.game.mask.activeSelf);
        host.Run(2);
        Assert.True(host.game.startPanel.activeSelf);
        Assert.False(host.game.levelPanel.activeSelf || host.game.gamePanel.activeSelf || host.game.winPanel.activeSelf);
        Assert.False(host.Locked(2));
        Assert.True(host.Locked(3));
        Assert.Equal("set", host.audio.aud.clip.name);
    }

    [Fact]
    public void SaveAppendsBoardAsLevelOfferedAtNextLaunch()
    {
        Host host = Started();
        string table = Directory.CreateTempSubdirectory().FullName;
        // A copy, so that InsertJson adds to it and leaves the shipped table unchanged.
        File.Copy(Shipped + "/inputdate.json", table + "/inputdate.json");
        Application.streamingAssetsPath = table;
        host.game.SetRed();
        host.game.ChangeColor(0);
        host.game.InsertJson("");
        // Build without Fresh keeps the same folders, so the new launch reads the extended table:
        // three shipped levels plus this board, a red top row and left column, checked by its
        // first 25 letters.
        host = Host.Build();
        Assert.StartsWith("rrrrrrnnnnrnnnnrnnnnrnnnn", AppManager.Instance.GetLevelBegin(4));
        Assert.Equal(4, host.game.levelPanel.transform.childCount);
    }

    [Fact]
    public void MuteStopsMusicAndPlayStartsIt()
    {
        Host host = Fresh();
        host.audio.Mute();
        Assert.False(host.audio.bg.isPlaying);
        host.audio.Play();
        Assert.True(host.audio.bg.isPlaying);
    }

    [Fact]
    public void FramesFadeAndHideMaskAndTurnResetButton()
    {
        Host host = Fresh();
        Image image = host.game.mask.GetComponent<Image>();
        float turned = host.game.resetButton.transform.eulerAngles.z;
        host.game.mask.SetActive(true);
        host.Run(0.5f);
        Assert.InRange(image.color.a, 0.45f, 0.55f);
        host.Run(0.6f);
        Assert.Equal(1f, image.color.a);
        Assert.True(host.game.mask.activeSelf);
        host.Run(0.5f);
        Assert.False(host.game.mask.activeSelf);
        // The turn counts the steps since Build: 25 + 30 + 25 = 80 steps, at 2 each.
        Assert.Equal(turned + 80 * 2, host.game.resetButton.transform.eulerAngles.z);
    }

    [Fact]
    public void ShortOrBelowOneSaveFallsBackToLevelOne()
    {
        // Two bytes are too short for an int, and 0 is below one; both give level 1.
        Assert.Equal(1, Fresh(new byte[2]).game.maxLevel);
        Assert.Equal(1, Fresh(BitConverter.GetBytes(0)).game.maxLevel);
    }

    [Fact]
    public void WinningALowerLevelUnlocksNothingMore()
    {
        Host host = Started(2);
        host.game.levelSelected(1);
        host.game.SetRed();
        host.game.ChangeColor(12);
        host.Run(2);
        // Level 1 is below the unlocked level 2, so winning it changes neither maxLevel nor the
        // save.
        Assert.Equal(2, host.game.maxLevel);
        Assert.Equal(BitConverter.GetBytes(2), File.ReadAllBytes(SaveFile));
    }

    [Fact]
    public void PaintingBeforeAnyToolChangesNoCell()
    {
        Host host = Started();
        host.game.ChangeColor(12);
        Assert.Equal(Empty, Letters(host.game.cubeManager));
    }
}
