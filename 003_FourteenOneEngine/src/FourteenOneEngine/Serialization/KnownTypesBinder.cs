using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;

namespace FourteenOneEngine.Serialization
{
    /// <summary>
    /// Lets the BinaryFormatter build only the types that match files, the app state and the
    /// network messages hold: this program's own types, enums, primitives, strings, dates, IP
    /// addresses, and arrays, lists and nullables of those. Any other type fails the reading with a
    /// SerializationException.
    /// </summary>
    public class KnownTypesBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsKnown(type))
            {
                throw new SerializationException(string.Format("Type '{0}' from '{1}' is not expected here.", typeName, assemblyName));
            }

            return type;
        }

        private static bool IsKnown(Type type)
        {
            if (type.IsArray)
            {
                return IsKnown(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                var definition = type.GetGenericTypeDefinition();
                return (definition == typeof(List<>) || definition == typeof(Nullable<>)) && type.GetGenericArguments().All(IsKnown);
            }

            return type.Assembly == typeof(KnownTypesBinder).Assembly || type.IsEnum || type.IsPrimitive || type == typeof(string)
                || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(decimal) || type == typeof(IPAddress);
        }
    }
}
