/*
 * Lazily builds one instance of T for each closed generic type, using double-checked locking, and
 * creates it by reflection through a non-public parameterless constructor.
 */
using System;
using System.Reflection;

namespace ExcelAddIn1.Code
{
    public class Singleton<T> where T : class
    {
        private static object _syncobj = new Object();
        /// <summary>
        /// Volatile so that a thread doing the unlocked null check sees the reference only after
        /// another thread has fully assigned it.
        /// </summary>
        private static volatile T _instance = null;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    CreateInstance();
                }
                return _instance;
            }
        }

        private static void CreateInstance()
        {
            lock (_syncobj)
            {
                if (_instance == null)
                {
                    Type t = typeof(T);

                    // Ensure there are no public constructors...
                    ConstructorInfo[] ctors = t.GetConstructors();
                    // GetConstructors returns only public instance constructors, so a type with
                    // any public one makes every read of Instance throw, because _instance stays
                    // null.
                    if (ctors.Length > 0)
                    {
                        throw new InvalidOperationException(String.Format("{0} has at least one accesible ctor making it impossible to enforce singleton behaviour", t.Name));
                    }

                    // Create an instance via the private constructor
                    _instance = (T)Activator.CreateInstance(typeof(T), true);
                }
            }
        }
    }
}
