// Stand-in for MonoMod.Utils: the reflection extensions the parts call.
using System.Reflection;
using System.Runtime.CompilerServices;

namespace MonoMod.Utils
{
    public static class Extensions
    {
        /// <summary>The MoveNext of an iterator's or async method's state machine (where its body really lives), or the method itself.</summary>
        public static MethodInfo GetStateMachineTarget(this MethodInfo method)
        {
            var attribute = method.GetCustomAttribute<StateMachineAttribute>();
            if (attribute == null) return method;
            return attribute.StateMachineType.GetMethod("MoveNext", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
    }
}
