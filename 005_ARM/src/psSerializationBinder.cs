using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace ARM
{
    /// <summary>
    /// Reads project, scheme and object files whatever build of the program wrote them: a type of
    /// the program is looked up by name in this assembly, framework types as usual. Types from
    /// anywhere else are refused.
    /// </summary>
    public sealed class psSerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Assembly own = typeof(psSerializationBinder).Assembly;
            string an = new AssemblyName(assemblyName).Name;
            Type t = null;
            if (an == own.GetName().Name)
                t = own.GetType(typeName);
            else if (an == "mscorlib" || an.StartsWith("System"))
                t = Type.GetType(typeName + ", " + assemblyName, false);
            if (t == null)
                throw new SerializationException("Unexpected type in file: " + typeName);
            return t;
        }
    }
}
