/*
 * MessageSim is a serializable message made of a MessageTypeSim and an untyped value.
 * MessageSimBinder limits which types a binary formatter may create while reading such messages.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class MessageSim
    {
        public MessageTypeSim Type { get; set; }
        public object Value { get; set; }
        public Guid guid { get; set; }

        public MessageSim() { }
        public MessageSim(MessageTypeSim type, object value)
        {
            Type = type;
            Value = value;
        }
    }

    /// <summary>
    /// restricts binary deserialization to the types of the simulator messages
    /// </summary>
    public sealed class MessageSimBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Resolves the name without throwing, then throws SerializationException for unknown
            // types and for disallowed types alike.
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type != null && IsAllowed(type)) return type;
            throw new SerializationException("Type not allowed: " + typeName);
        }

        // the messages hold their own types, lists and arrays of them, strings, numbers and ids
        private static bool IsAllowed(Type type)
        {
            // Checks recursively. Example: List<long[]> passes through List<>, then long[], then
            // the primitive long. Other generic types are refused, including generic types from
            // this assembly, and so are non-primitive structs such as DateTime and decimal.
            if (type.IsArray) return IsAllowed(type.GetElementType());
            if (type.IsGenericType)
                return type.GetGenericTypeDefinition() == typeof(List<>) && IsAllowed(type.GetGenericArguments()[0]);
            return type.IsPrimitive || type == typeof(string) || type == typeof(Guid) || type.Assembly == typeof(MessageSim).Assembly;
        }
    }
}
