// Stand-in for Unity's AOT attributes (namespace AOT): MonoPInvokeCallbackAttribute only marks a
// method that native code calls back; here it marks nothing.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}
