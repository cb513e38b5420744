/*
 * Lazily creates one shared T per type argument; the public setter lets callers swap in a fresh
 * instance, as is done for per-match state.
 */
namespace VirusGame
{
    /// <summary>
    /// 简单单例：首次使用时创建，可替换为新的实例
    /// </summary>
    public class SimpleSingleton<T> where T : new()
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
    }
}
