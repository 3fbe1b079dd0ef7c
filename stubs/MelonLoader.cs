// Stand-in for MelonLoader, the mod loader that hosts the mod in the game: only the members the mod calls.
namespace MelonLoader
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class MelonInfoAttribute : Attribute
    {
        /// <summary>
        /// This stub drops the version and author. MelonLoader's attribute keeps them as
        /// properties.
        /// </summary>
        public MelonInfoAttribute(Type type, string name, string version, string? author)
        {
            SystemType = type;
            Name = name;
        }

        public Type SystemType { get; }
        public string Name { get; }
    }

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
