// Stand-in for MvvmCross (MvvmCross.Platform), which no registry here serves: a small IoC container
// with constructor injection and lazy singletons, written from the callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Platform
{
    public static class Mvx
    {
        private static Dictionary<Type, Func<object>> _registry = new Dictionary<Type, Func<object>>();

        /// <summary>
        /// Forgets every registration, as at a new start.
        /// </summary>
        public static void Reset()
        {
            _registry = new Dictionary<Type, Func<object>>();
        }

        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            _registry[typeof(TInterface)] = () => instance;
        }

        /// <summary>
        /// Registers one instance, built on its first resolve, under each of the given interfaces.
        /// </summary>
        public static void LazyConstructAndRegisterSingleton(Type type, IEnumerable<Type> interfaces)
        {
            var lazy = new Lazy<object>(() => IocConstruct(type));
            foreach (var i in interfaces)
            {
                _registry[i] = () => lazy.Value;
            }
        }

        public static void LazyConstructAndRegisterSingleton<TInterface, TType>() where TType : TInterface
        {
            LazyConstructAndRegisterSingleton(typeof(TType), new[] { typeof(TInterface) });
        }

        public static object Resolve(Type type)
        {
            if (!_registry.TryGetValue(type, out var factory))
                throw new InvalidOperationException($"Failed to resolve type {type.FullName}");
            return factory();
        }

        public static T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        /// <summary>
        /// Builds type through its public constructor with the most parameters, each resolved here.
        /// </summary>
        public static object IocConstruct(Type type)
        {
            var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var args = ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return ctor.Invoke(args);
        }

        public static T IocConstruct<T>() => (T)IocConstruct(typeof(T));
    }
}

namespace MvvmCross.Platform.IoC
{
    /// <summary>
    /// Filters over CreatableTypes, and their registration.
    /// </summary>
    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string suffix)
            => types.Where(t => t.Name.EndsWith(suffix, StringComparison.Ordinal));

        public static IEnumerable<Type> StartingWith(this IEnumerable<Type> types, string prefix)
            => types.Where(t => t.Name.StartsWith(prefix, StringComparison.Ordinal));

        public static IEnumerable<KeyValuePair<Type, Type[]>> AsInterfaces(this IEnumerable<Type> types)
            => types.Select(t => new KeyValuePair<Type, Type[]>(t, t.GetInterfaces()));

        public static void RegisterAsLazySingleton(this IEnumerable<KeyValuePair<Type, Type[]>> pairs)
        {
            foreach (var pair in pairs)
            {
                Mvx.LazyConstructAndRegisterSingleton(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// The public classes of an assembly that can be built: not abstract, not open generic, with
        /// a public constructor.
        /// </summary>
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
            => assembly.GetExportedTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Any());
    }
}
