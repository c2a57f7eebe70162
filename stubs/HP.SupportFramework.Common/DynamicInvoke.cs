// Stand-in for DynamicInvoke of HP Support Framework (HP.SupportFramework.Common.dll), which no registry serves;
// written from ZalmeRa's calls. It loads the named assembly file from the program's folder and returns
// an enum value by name (no member), a new instance (member equal to the type name) or a method's result.
namespace HP.SupportFramework.Common.Utilities
{
    using System;
    using System.IO;
    using System.Reflection;

    public static class DynamicInvoke
    {
        // The two flags are always true and false in ZalmeRa and have no behaviour here.
        public static object Invoke(string assemblyFile, string typeName, string memberName, object arguments, object instance, bool flag1, bool flag2)
        {
            Assembly assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyFile));
            Type type = assembly.GetType(typeName, true);
            if (memberName == null)
            {
                return Enum.Parse(type, (string)arguments);
            }
            if (memberName == typeName)
            {
                return Activator.CreateInstance(type, (object[])arguments);
            }
            return type.GetMethod(memberName).Invoke(instance, (object[])arguments);
        }
    }
}
