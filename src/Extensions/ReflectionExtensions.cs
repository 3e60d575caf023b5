/*
 * Builds typed delegates from MethodInfo, checks whether members are async, and creates instances
 * from an assembly by type.
 */
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace garsaLio.Extensions;

public static class ReflectionExtensions
{
    /// <summary>
    /// The delegate type is built from the parameter types followed by the return type, so a static
    /// int F(string) yields Func&lt;string, int&gt;. For static methods, any given instance is
    /// ignored.
    /// </summary>
    public static Delegate? CreateDelegate(this MethodInfo method, object? instance = null, bool allowNonStaticNoInstance = false)
    {
        ArgumentNullException.ThrowIfNull(method);

        if (!allowNonStaticNoInstance && !method.IsStatic && instance == null)
            throw new ArgumentNullException(nameof(instance), "No instance givin for non static method");

        return Delegate.CreateDelegate(
            Expression.GetDelegateType(
                method.GetParameters()
                .Select(p => p.ParameterType)
                .Concat(new[] { method.ReturnType })
                .ToArray()),
            method.IsStatic ? null : instance,
            method
        );
    }


    public static Delegate? CreateUnsafeDelegate(this MethodInfo method, object? instance = null) => method.CreateDelegate(instance, true);
    /// <summary>
    /// The return value of the call is discarded.
    /// </summary>
    public static void Invoke(this MethodInfo method, object? instance = null, params object[] parameters) => method.Invoke(instance, parameters);

    /// <summary>
    /// Looks only at the member itself, not inherited attributes, for the
    /// AsyncStateMachineAttribute that async methods carry.
    /// </summary>
    public static bool IsAsync(this MemberInfo method) => method.IsDefined(typeof(AsyncStateMachineAttribute), false);
    public static bool IsAsync(this Action action) => action.Method.IsAsync();
    public static bool IsAsync(this Delegate @delegate) => @delegate.Method.IsAsync();



    /// <summary>
    /// Looks the type up by full name in this assembly and uses its parameterless constructor; the
    /// result is null when the name is not found there.
    /// </summary>
    public static object? CreateInstance(this Assembly assembly, Type type) => assembly.CreateInstance(type.FullName!);
    public static T? CreateInstance<T>(this Assembly assembly, Type type) => (T?)assembly.CreateInstance(type);
    public static T? CreateInstance<T>(this Assembly assembly) => (T?)assembly.CreateInstance(typeof(T));
}
