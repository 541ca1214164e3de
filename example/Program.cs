// Does the host's part: the mod loader loads the mod, then the game runs its fixed updates.
using MioGame;
using MioModdingApi;
using On.MioGame;
using Vessel = OpenWorldVessel.OpenWorldVessel;

new Vessel().Initialize();
unsafe
{
    Game game = default;
    for (int i = 0; i < 22; i++)
    {
        if (i == 11)
        {
            ModMenu.Pages["OpenWorldVessel"].Buttons["activate"].Press();
        }
        On_Game.fixed_update.Invoke(&game);
    }
    foreach (string shortcut in Vessel.GetData())
    {
        MioGame.String key = Util.StringToMioString(shortcut);
        Console.WriteLine(shortcut + ": " + game.save.peek(&key)->count);
    }
}
