using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace garsaLio.ExtensionsLegacy
{
    /// <summary>
    /// Methoden um genauso besser mit Reflection umgehen zu können.
    /// </summary>
    [Obsolete]
    public static class ReflectionExtensions
    {
        /// <summary>
        /// Erstellt ein Delegate des Typen dieser Methode.
        /// </summary>
        public static Delegate CreateDelegate(this MethodInfo method, object? instance = null, bool allowNonStaticNoInstance = false)
        {
            // This check has to come before the instance check and the GetParameters call, so a
            // missing method fails with its own argument name rather than a
            // NullReferenceException.
            if (method == null) throw new ArgumentNullException(nameof(method));
            // A non-static method needs a target. When allowNonStaticNoInstance is true, this
            // check is skipped and a null instance reaches Delegate.CreateDelegate, which then
            // creates an open-instance delegate or throws, depending on the method's signature.
            // CreateUnsafeDelegate always passes true here.
            if (!allowNonStaticNoInstance && !method.IsStatic && instance == null) throw new ArgumentNullException(nameof(instance), "No instance givin for non static method");
            // The delegate type is built from the parameter types followed by the return type. For
            // a void return, GetDelegateType yields an Action type; otherwise it yields a Func
            // type. For example, int M(string, bool) maps to Func<string, bool, int>. For a static
            // method, the instance is ignored and null is passed, so a stray instance argument
            // does not bind as the first parameter.
            return Delegate.CreateDelegate(System.Linq.Expressions.Expression.GetDelegateType(method.GetParameters().Select(p => p.ParameterType).Concat(new[] { method.ReturnType }).ToArray()), method.IsStatic ? null : instance, method);
        }
        /// <summary>
        /// Erstellt ein Delegate des Typen dieser Methode.
        /// </summary>
        public static Delegate CreateUnsafeDelegate(this MethodInfo method, object? instance = null) => CreateDelegate(method, instance, true);

        /// <summary>
        /// Führt diese Methode aus.
        /// </summary>
        public static void Invoke(this MethodInfo method, object? instance = null, params object[] parameters) => method.Invoke(instance, parameters);

        /// <summary>
        /// Gibt <see langword="true"/> zurück wenn diese Methode mit <c>async</c> deklariert wurde.
        /// </summary>
        public static bool IsAsync(this MemberInfo method) => method.IsDefined(typeof(AsyncStateMachineAttribute), false);
        /// <summary>
        /// Gibt <see langword="true"/> zurück wenn diese Methode mit <c>async</c> deklariert wurde.
        /// </summary>
        public static bool IsAsync(this Action action) => IsAsync(action.Method);
        /// <summary>
        /// Gibt <see langword="true"/> zurück wenn diese Methode mit <c>async</c> deklariert wurde.
        /// </summary>
        public static bool IsAsync(this Delegate @delegate) => IsAsync(@delegate.Method);

        /// <summary>
        /// Erstellt eine neue Instanz des Types mithilfe dieses Assemblys.
        /// </summary>
        public static object? CreateInstance(this Assembly assembly, Type type) => assembly.CreateInstance(type.FullName!);
        /// <summary>
        /// Erstellt eine neue Instanz des Types mithilfe dieses Assemblys.
        /// </summary>
        public static T? CreateInstance<T>(this Assembly assembly, Type type) => (T?)CreateInstance(assembly, type);
        /// <summary>
        /// Erstellt eine neue Instanz des Types mithilfe dieses Assemblys.
        /// </summary>
        public static T? CreateInstance<T>(this Assembly assembly) => (T?)CreateInstance(assembly, typeof(T));
    }
}
