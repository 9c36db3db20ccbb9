// The start in a process of its own, as `dotnet run --project host` runs it: typed commands in, what it printed out.
using System;
using System.Diagnostics;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

static class HostRun
{
    // From the first launch to a new game typed through the career creation (a nation, a career, the names, the letter).
    public static readonly string[] NewGame =
    {
        "call LanguageSelectionMenu OnConfirmSelectLanguage", "frames 600", "key Space", "frames 300",
        "call MainMenuController NewGame", "frames 120",
        "call Toggle@nationToggles[0] set_isOn true", "call CareerProfileCreation OnNationToggleValueChanged true", "call CareerProfileCreation Next", "frames 120",
        "call Toggle@careerBgToggles[0] set_isOn true", "call CareerProfileCreation OnCareerBgChanged 0", "call CareerProfileCreation Next", "frames 120",
        "call TMP_InputField@firstNameField set_text Ann", "call TMP_InputField@lastNameField set_text Smith", "call TMP_InputField@aliasField set_text Ace",
        "call CareerProfileCreation OnEditName", "call CareerProfileCreation Next",
    };

    // A fresh save folder for one run, under the temporary folder; the caller deletes it.
    public static string Saves() => Path.Combine(Path.GetTempPath(), "host-start-" + Guid.NewGuid().ToString("N"));

    public static string Run(string saves, params string[] commands) => Run(saves, new string[0], commands);

    // args: the host's own arguments (a first scene, a frame count).
    public static string Run(string saves, string[] args, params string[] commands) => RunIn(Application.dataPath, saves, args, commands);

    // data: the assets folder the host reads (and the content tools write).
    public static string RunIn(string data, string saves, string[] args, params string[] commands)
    {
        var info = new ProcessStartInfo("dotnet", $"\"{typeof(Program).Assembly.Location}\" {string.Join(" ", args)}") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        info.Environment["UNITY_PERSISTENT_DATA_PATH"] = saves;
        info.Environment["UNITY_DATA_PATH"] = data;
        using var host = Process.Start(info);
        var error = host.StandardError.ReadToEndAsync();
        foreach (var c in commands) host.StandardInput.WriteLine(c);
        host.StandardInput.Close();
        var output = host.StandardOutput.ReadToEnd();
        Assert.True(host.WaitForExit(300000));
        return output + error.Result;
    }
}
