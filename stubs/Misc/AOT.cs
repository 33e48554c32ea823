// Stand-in for Unity's AOT attributes (namespace AOT): MonoPInvokeCallbackAttribute only marks a
// method that native code calls back; here it just keeps the delegate type.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        private readonly Type _type;

        public MonoPInvokeCallbackAttribute(Type type)
        {
            _type = type;
        }

        internal Type DelegateType => _type;
    }
}
