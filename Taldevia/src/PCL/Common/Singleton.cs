/*
 * Lazily creates one shared T on the first GetInstance call, re-checking the field inside a lock
 * on typeof(T) so racing first callers construct it once.
 */
namespace Taldevia.PCL.Common
{
    public class Singleton<T> where T : new()
    {
        private static T _instance;

        public static T GetInstance()
        {
            if (_instance == null)
            {
                lock (typeof (T))
                {
                    if (_instance == null)
                    {
                        _instance = new T();
                    }
                }
            }

            return _instance;
        }
    }
}
