using System;
using Databox;
using Narrative;
using UnityEngine;
using Xunit;

// Job 37: dialogue and narration. A dialogue file is read into lines and stepped through; showing
// the bubbles and portraits needs the scene, and a line with a speaker needs the officer roster.
[Collection("Game")]
public class NarrativeTests : IDisposable
{
    public NarrativeTests()
    {
        Stage.Center<GameDataCenter>("dialogues", "dialogues_runtime");
        Stage.Add<NarrativeDataManager>();
    }

    public void Dispose() => Stage.Reset();

    // Dialogues/Branch/d01.json: a red narration line that shakes a portrait, then a plain one.
    static void WriteDialogueFile()
    {
        var file = ScriptableObject.CreateInstance<DataboxObject>();
        file.fileName = "Dialogues/Branch/d01.json";
        file.AddData("Dialogue", "0", "Color", new StringType { Value = "#FF0000" });
        file.AddData("Dialogue", "0", "ScriptedEvent", new DialogScriptEnumType { DialogueScriptType = DialogueScriptTypes.PortraitShake });
        file.AddData("Dialogue", "0", "Attr1", new StringType { Value = "left" });
        file.AddData("Dialogue", "1", "Attr1", new StringType { Value = "unused" });
        file.SaveDatabase();
    }

    [Fact]
    public void ADialogueFileIsReadIntoLinesThatAreSteppedThrough()
    {
        WriteDialogueFile();
        var talk = new Dialogues(DialogueTypes.Immersive, "Branch/", "d01");

        Assert.Equal(Color.red, talk.DisplayColor());
        Assert.Equal(DialogueScriptTypes.PortraitShake, talk.DialogueScriptType().ScriptType);
        Assert.Equal("left", talk.DialogueScriptType().Attr1);
        Assert.False(talk.IsFinished());

        Assert.True(talk.Next());
        Assert.Equal(Color.white, talk.DisplayColor());
        Assert.Null(talk.DialogueScriptType());
        Assert.True(talk.IsFinished());
        Assert.False(talk.Next());
    }

    [Fact]
    public void AMissingDialogueFileGivesNoLines()
    {
        Assert.True(new Dialogues(DialogueTypes.Dramatic, "Branch/", "none").IsDialogListEmpty());
    }
}
