/*
 * Reads an embedded resource as text and turns it into a T through the data-contract XML
 * serializer, passing defaultValue along to it.
 */
using System.Reflection;

using PellaVia.Portable.Serialization;

namespace PellaVia.Portable.EmbeddedResources {
	public static class EmbeddedResourceXmlHelper {
		public static T GetObjectFromXml<T>(Assembly assembly, string aResourceFile, T defaultValue = default(T)) {
			string s = EmbeddedResourceHelper.GetString(assembly, aResourceFile);
			return new SerializationDataContractXml().DeserializeOrDefault(s, defaultValue);
		}

		public static T GetObjectFromXml<T>(string aResourceFile, T defaultValue = default(T)) {
			// Searches the assembly that declares T, which is not necessarily the caller's
			// assembly.
			Assembly callerAssembly = typeof(T).GetTypeInfo().Assembly;
			return GetObjectFromXml(callerAssembly, aResourceFile, defaultValue);
		}
	}
}
