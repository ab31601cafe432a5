using System.IO;
using UnityEngine;
using Xunit;

// Each test builds a fresh scene, as example/ does, on a fresh persistent data folder.
public class JobTests
{
    static readonly string Shipped = Application.streamingAssetsPath;

    static Host Fresh()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Application.streamingAssetsPath = Shipped;
        return Host.Build();
    }

    [Fact]
    public void LaunchReadsLevelTableAndStartsAtLevelOne()
    {
        Host host = Fresh();
        Assert.Equal("nnrnnnnrnnrrrrrnnrnnnnrnn", AppManager.Instance.GetLevelBegin(1));
        Assert.Equal("yyyybynnnbynnnbynnnbbbbbb", AppManager.Instance.GetLevelBegin(2));
        Assert.Equal("ngnrngggrgngnrnrrrrrngnrn", AppManager.Instance.GetLevelBegin(3));
        Assert.Equal(1, host.game.maxLevel);
    }
}
