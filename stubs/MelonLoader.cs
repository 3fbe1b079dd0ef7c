// Stand-in for MelonLoader, the mod loader that hosts the mod in the game: only the members the mod calls.
namespace MelonLoader
{
    public abstract class MelonMod
    {
        protected MelonMod()
        {
            LoggerInstance = new MelonLogger.Instance(GetType().Name);
        }

        public MelonLogger.Instance LoggerInstance { get; }

        public virtual void OnSceneWasLoaded(int buildIndex, string sceneName)
        {
        }
    }

    public static class MelonLogger
    {
        public class Instance
        {
            private readonly string Name;

            public Instance(string name)
            {
                Name = name;
            }

            public void Error(string message)
            {
                Console.WriteLine($"[{Name}] {message}");
            }
        }
    }
}
