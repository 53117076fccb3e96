using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using TransitServisLib;

namespace RALRIRO.Protocol.Online
{
    /// <summary>
    /// Lets BinaryFormatter build only the types that the Online packets carry: the query result of
    /// <see cref="PacketResult"/> and the batch of tracker records of <see cref="PacketInfo"/>. Any
    /// other type in a received packet is refused. Assembly versions are not compared, so the
    /// peer's build of the same types is read as before.
    /// </summary>
    internal sealed class PacketSerializationBinder : SerializationBinder
    {
        private static readonly Type[] allowedTypes =
        {
            typeof(Dictionary<long, byte[]>), typeof(KeyValuePair<long, byte[]>), typeof(KeyValuePair<long, byte[]>[]),
            EqualityComparer<long>.Default.GetType(),
            typeof(List<NewPacketFromTT>), typeof(NewPacketFromTT), typeof(NewPacketFromTT[])
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            string name = WithoutVersions(typeName + ", " + assemblyName);
            foreach (Type type in allowedTypes)
            {
                if (WithoutVersions(type.AssemblyQualifiedName) == name)
                    return type;
            }
            throw new SerializationException(string.Format("Тип {0} не ожидается в пакете.", typeName));
        }

        private static string WithoutVersions(string name)
        {
            return Regex.Replace(name, @",\s*(Version|Culture|PublicKeyToken)=[^,\]]*", "");
        }
    }
}
