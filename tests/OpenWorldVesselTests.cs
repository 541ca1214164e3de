/*
 * Each test writes a shortcuts file into a fresh working directory, then drives the mod through
 * the fixed_update hook on one Game value and checks the save counts for shortcuts "a" and "b".
 */
using MioGame;
using MioModdingApi;
using On.MioGame;
using Xunit;
using Vessel = OpenWorldVessel.OpenWorldVessel;

public unsafe class OpenWorldVesselTests
{
    static void WriteShortcuts(string text)
    {
        // Switching the process's current directory to a new temp folder makes the relative mods
        // path resolve there, so each test gets its own file.
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        Directory.CreateDirectory("mods/OpenWorldVessel");
        File.WriteAllText("mods/OpenWorldVessel/shortcuts.dat", text);
    }

    static Save_entry* Entry(Game* game, string shortcut)
    {
        MioGame.String key = Util.StringToMioString(shortcut);
        // peek adds a zeroed entry when the key is missing, so an unseen shortcut reads as count
        // 0.
        return game->save.peek(&key);
    }

    static void AssertCounts(Game* game, int a, int b, int updates)
    {
        for (int i = 0; i < updates; i++)
        {
            On_Game.fixed_update.Invoke(game);
        }
        // The counts are totals held by the same Game across calls, not the change made by this
        // call's updates.
        Assert.Equal(new[] { a, b }, new[] { Entry(game, "a")->count, Entry(game, "b")->count });
    }

    [Fact]
    public void GetData_skips_blank_lines_and_line_ending_CR()
    {
        WriteShortcuts("a\r\n\r\nb\n");
        Assert.Equal(new[] { "a", "b" }, Vessel.GetData());
    }

    [Fact]
    public void Load_gives_shortcuts_then_marks_them_and_Activate_does_it_again()
    {
        WriteShortcuts("a\nb\n");
        new Vessel().Initialize();
        ButtonOption activate = ModMenu.Pages["OpenWorldVessel"].Buttons["activate"];
        Assert.Equal("Activate", activate.Label);
        Game game = default;
        AssertCounts(&game, 10, 10, 10);
        AssertCounts(&game, 1, 1, 1);
        AssertCounts(&game, 1, 1, 1);
        Entry(&game, "a")->count = 5;
        activate.Press();
        // Activate plus ten updates takes a from 5 to 15 and b from 1 to 11.
        AssertCounts(&game, 15, 11, 10);
        AssertCounts(&game, 1, 1, 1);
        Entry(&game, "b")->count = 5;
        AssertCounts(&game, 1, 5, 1);
    }
}
