using System;
using Xunit;

// Job 41: tutorials. Which lessons were completed is kept in the account data beside the save slots;
// the lessons themselves (steps, highlights, the combat and shipyard scenes) need the scene.
[Collection("Game")]
public class TutorialTests : IDisposable
{
    readonly PlayerManager pm;

    public TutorialTests()
    {
        Stage.Center<AccountDataCenter>("Tutorials");
        pm = Stage.Add<PlayerManager>();
        pm.InitSaveInfo();
        pm.Tutorials.InitData("Tutorials");
    }

    public void Dispose()
    {
        if (System.IO.Directory.Exists(pm.SaveInfo.saveDirectory)) System.IO.Directory.Delete(pm.SaveInfo.saveDirectory, true);
        Stage.Reset();
    }

    [Fact]
    public void ACompletedLessonIsRememberedAcrossSessions()
    {
        pm.Tutorials.Load(pm.SaveInfo.saveDirectory);
        Assert.False(pm.Tutorials.IsAnyTutorialCompleted());

        pm.Tutorials.SetTutorialCompleted("Lesson_Combat_01");
        pm.Tutorials.AutoSave(false);
        pm.Tutorials.Load(pm.SaveInfo.saveDirectory);

        Assert.True(pm.Tutorials.IsTutorialCompleted("Lesson_Combat_01"));
        Assert.False(pm.Tutorials.IsTutorialCompleted("Lesson_Shipyard_01"));
        Assert.True(pm.Tutorials.IsAnyTutorialCompleted());
    }
}
