// The start in a process of its own, as `dotnet run --project host` runs it: typed commands in, what it printed out.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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

    // In port: an hour's rest at the supply depot runs the clock on.
    public static readonly string[] AnHoursRest = { "call ActionButton@DockButton OnClickActionButton", "frames 30", "call Button@SupplyDepotButton/button OnSubmit null",
        "frames 60", "call Button@plusHourButton OnSubmit null", "frames 5", "call Button@nightRestButton OnSubmit null", "frames 600", "call SupplyStationPanel ClosePopup", "frames 30" };

    // The store's Nth offer clicked: bought, or sold from the hold.
    public static string[] ClickOffer(int offer) => new[] { "click left", "frames 1", $"call CustomButton@TradingItemButton(Clone)/button#{offer} OnPointerClick null", "frames 10" };

    // In the starter port after the intro: the harbour master's delivery is made, the hold's crate and ration (offers 14 and 15)
    // are sold and the trading house's second-hand frigate (offer 0) is bought; it joins the fleet as an escort.
    public static readonly string[] BuyTheSecondHandFrigate = new[] { "call ActionButton@CommunityPlazaButton OnClickActionButton", "frames 30",
        "call Button@HarbourMasterButton/button OnSubmit null", "frames 60", "call Button@PORT/deliveryButton OnSubmit null", "frames 400", "call FacilityQuestPanel ClosePopup",
        "frames 30", "call ActionButton@CommunityPlazaButton OnClickActionButton", "frames 30", "call Button@TradingHouseButton/button OnSubmit null", "frames 60" }
        .Concat(ClickOffer(14)).Concat(ClickOffer(15)).Concat(ClickOffer(0)).Concat(new[] { "call MerchantPanel ClosePopup", "frames 60" }).ToArray();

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
        info.Environment["UNITY_RANDOM_SEED"] = "1";
        using var host = Process.Start(info);
        var error = host.StandardError.ReadToEndAsync();
        foreach (var c in commands) host.StandardInput.WriteLine(c);
        host.StandardInput.Close();
        var output = host.StandardOutput.ReadToEnd();
        Assert.True(host.WaitForExit(300000));
        return output + error.Result;
    }
}
