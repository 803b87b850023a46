using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootReachesGameMainOnTheShippedData()
    {
        TestScene.Reset();
        Program.Prepare(TestScene.Root, RuntimePlatform.WindowsPlayer);
        GameObject starter = Program.BuildScene();
        starter.AddComponent<GameStart>();

        Assert.True(PlayerLoop.RunUntil(() => Program.MainStarted(starter), 1500));
        Assert.NotNull(UIManager.instance.uiFont);
        Assert.Equal(new[] { "UI/Common3/Common3_Atlas", "Font/msyh" }, ResourcePoolConfig.GetDependenceAB("UI/LoginLoading"));
        Assert.True(GameUpdate.instance.checkFinish);
        Assert.Equal("1.0.0.2", VersionManager.instance.assetServerVersion.ToString());
        Assert.NotNull(GameLoginLoading.instance.transform.Find("BottomAnchor/heroModel").GetComponent<Model3DMonitor>().model);
        Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/patch.txt"));
    }
}
