/*
 * Gives the player save entries for the shortcut names listed in a text file in the mod folder.
 * Starting the mod, or pressing Activate on its menu page, attaches a prefix to the game's fixed
 * update. For several ticks the prefix converts each name to the game's string type and has the
 * save acquire it. On the last tick it sets each entry's count to 1 and detaches itself, with
 * startDelay counting the ticks between calls.
 */
using MioBinds;
using On.MioGame;
using MioGame;
using System.Runtime.CompilerServices;
using MioModdingApi;
using MioModLoader;
using static MioModdingApi.Util;
using System.IO;
using System.Runtime.InteropServices;
using String = MioGame.String;

namespace OpenWorldVessel
{
    public class OpenWorldVessel : Mod
    {
        static ModMenuPage modPage;
        static ButtonOption activate;
        public override void Initialize()
        {
            Hooks();
            ConnectMenus();
        }

        /// <summary>
        /// Reads the whole file on each call, splits on CRLF or LF and drops empty lines, so
        /// "a\r\nb\n\n" yields ["a", "b"].
        /// </summary>
        public static List<string> GetData()
        {
            List<string> ShortcutsList = new List<string>();
            using (StreamReader reader = File.OpenText(@"./mods/OpenWorldVessel/shortcuts.dat"))
            {
                string[] Shortcuts = reader.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
                foreach (string Shortcut in Shortcuts)
                {
                    if (!string.IsNullOrEmpty(Shortcut))
                    {
                        ShortcutsList.Add(Shortcut);
                    }
                }
            }
            return ShortcutsList;
        }

        public void ConnectMenus()
        {
            modPage = ModMenu.RegisterMod(this, "OpenWorldVessel");
            // The button reuses Hooks, so each press attaches the prefix again for another
            // countdown.
            activate = modPage.RegisterButton("activate", "Activate", Hooks);
        }

        unsafe void Hooks()
        {
            On_Game.fixed_update.Prefix += Fixed_update_Prefix;
        }

        int startDelay = 20;
        unsafe void Fixed_update_Prefix(Game* self)
        {
            // With the second decrement, the delay falls by two per tick from 20: ten ticks
            // acquire, the eleventh marks, unhooks and resets startDelay for a later Activate.
            if (startDelay > 1)
            {
                startDelay--;
            }
            ref Save save = ref self->save;
            List<String> Shortcuts = new List<String>();
            foreach (string Shortcut in GetData())
            {
                Shortcuts.Add(StringToMioString(Shortcut));
            }
            // The span views the list's backing array, whose elements are then passed to the save
            // calls by address.
            Span<String> Span = CollectionsMarshal.AsSpan(Shortcuts);
            if (startDelay >= 1)
            {
                // Pinning keeps the list's backing array in place while FirstShortcut + i points into it,
                // so Shortcuts must not change inside this block.
                fixed (String* FirstShortcut = &Span.GetPinnableReference())
                {
                    for (int i = 0; i < Shortcuts.Count; i++)
                    {
                        try
                        {
                            save.acquire(FirstShortcut + i);
                        }
                        catch (Exception ex)
                        {
                            // A failed acquire is logged and the loop moves on to the next name,
                            // so one bad entry does not stop the rest.
                            LogMessage("[OWV] Could not give shortcut: " + ex);
                            continue;
                        }
                    }
                    startDelay--;

                }
            }
            else
            {
                fixed (String* FirstShortcut = &Span.GetPinnableReference())
                {
                    for (int i = 0; i < Shortcuts.Count; i++)
                    {
                        // peek returns a pointer to the entry for the name, read as a Save_entry
                        // reference so its count is written in place.
                        Unsafe.AsRef<Save_entry>(save.peek(FirstShortcut + i)).count = 1;
                    }
                }
                // Detaching after the final pass stops later ticks from reading the file or
                // changing the save.
                On_Game.fixed_update.Prefix -= Fixed_update_Prefix;
                startDelay = 20;
            }
        }
    }
}
