// Stand-in for the game's binding assemblies and its mod loader, which cannot be had here:
// only the members that the mod and its host (example/, tests/) call.
using System.Runtime.InteropServices;
using MioBinds;
using MioGame;
using MioModLoader;

namespace MioModLoader
{
    public abstract class Mod
    {
        public abstract void Initialize();
    }
}

namespace MioModdingApi
{
    public static class ModMenu
    {
        public static Dictionary<string, ModMenuPage> Pages = new Dictionary<string, ModMenuPage>();

        public static ModMenuPage RegisterMod(Mod mod, string name)
        {
            return Pages[name] = new ModMenuPage();
        }
    }

    public class ModMenuPage
    {
        public Dictionary<string, ButtonOption> Buttons = new Dictionary<string, ButtonOption>();

        public ButtonOption RegisterButton(string id, string label, Action action)
        {
            return Buttons[id] = new ButtonOption { Label = label, Action = action };
        }
    }

    public class ButtonOption
    {
        public string Label;
        public Action Action;

        public void Press()
        {
            Action();
        }
    }

    public static class Util
    {
        public static MioGame.String StringToMioString(string text)
        {
            return new MioGame.String { text = Marshal.StringToCoTaskMemUTF8(text) };
        }

        public static void LogMessage(string message)
        {
            Console.WriteLine(message);
        }
    }
}

namespace MioGame
{
    public struct String
    {
        public nint text;

        public override string ToString()
        {
            return Marshal.PtrToStringUTF8(text);
        }
    }

    public struct Game
    {
        public Save save;
    }

    public struct Save_entry
    {
        public int count;
    }

    public unsafe struct Save
    {
        GCHandle entries;

        public void acquire(String* key)
        {
            peek(key)->count++;
        }

        public Save_entry* peek(String* key)
        {
            if (!entries.IsAllocated)
            {
                entries = GCHandle.Alloc(new Dictionary<string, nint>());
            }
            var saved = (Dictionary<string, nint>)entries.Target;
            string name = key->ToString();
            if (!saved.TryGetValue(name, out nint entry))
            {
                saved[name] = entry = (nint)NativeMemory.AllocZeroed((nuint)sizeof(Save_entry));
            }
            return (Save_entry*)entry;
        }
    }
}

namespace MioBinds
{
    public unsafe delegate void HookHandler<T>(T* self) where T : unmanaged;

    public unsafe class Hook<T> where T : unmanaged
    {
        public event HookHandler<T> Prefix;

        public void Invoke(T* self)
        {
            Prefix?.Invoke(self);
        }
    }
}

namespace On.MioGame
{
    public static class On_Game
    {
        public static Hook<Game> fixed_update = new Hook<Game>();
    }
}
