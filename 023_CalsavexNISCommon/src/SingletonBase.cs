using System;
using System.Reflection;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// One instance per T, built on first use by TFactory under s_syncRoot. When the factory
    /// returns nothing (no stored configuration), a default instance is built instead and
    /// OnInstanceCreated is told so. The instance belongs to T, whichever factory is named to
    /// reach it.
    /// </summary>
    [Serializable]
    public abstract class SingletonBase<T, TFactory> : ISingletonCreated
        where T : class
        where TFactory : IInstanceFactory<T>, new()
    {
        protected static object s_syncRoot => SingletonInstance<T>.SyncRoot;

        public static T Instance
        {
            get
            {
                var instance = SingletonInstance<T>.Value;
                if (instance == null)
                {
                    lock (s_syncRoot)
                    {
                        instance = SingletonInstance<T>.Value;
                        if (instance == null)
                        {
                            var factory = new TFactory();
                            instance = factory.CreateInstance(s_syncRoot, false);
                            var isDefault = instance == null;
                            if (isDefault)
                            {
                                instance = factory.CreateInstance(s_syncRoot, true);
                            }
                            (instance as ISingletonCreated)?.Created(isDefault);
                            SingletonInstance<T>.Value = instance;
                        }
                    }
                }
                return instance;
            }
        }

        void ISingletonCreated.Created(bool isDefault)
        {
            OnInstanceCreated(isDefault);
        }

        protected virtual void OnInstanceCreated(bool isDefault)
        {
        }
    }

    /// <summary>
    /// Where the single instance of T and its lock are kept.
    /// </summary>
    internal static class SingletonInstance<T> where T : class
    {
        internal static readonly object SyncRoot = new object();
        internal static volatile T Value;
    }

    internal interface ISingletonCreated
    {
        void Created(bool isDefault);
    }

    /// <summary>
    /// The Kernel reached without naming its factory; also usable as its factory.
    /// </summary>
    public class KernelFactory : Kernel.KernelFactory
    {
        public static long GetNewId() => Kernel.GetNewId();
    }

    public static class SingletonAppObjects
    {
        public static AppObjects Instance => AppObjects.Instance;
    }

    /// <summary>
    /// Any singleton reached by its type alone: the static Instance that T inherits from
    /// SingletonBase.
    /// </summary>
    public static class Singleton<T> where T : class
    {
        public static T Instance => (T)typeof(T).GetProperty("Instance",
            BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
    }

    /// <summary>
    /// A singleton reached by its type alone, under the base's name.
    /// </summary>
    public static class SingletonBase<T> where T : class
    {
        public static T Instance => Singleton<T>.Instance;
    }

    public static class Manager
    {
        public static T LoadFromManager<T>() where T : class
        {
            return Singleton<T>.Instance;
        }
    }
}
