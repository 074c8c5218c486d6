/*
 * Finds one embedded manifest resource whose full name ends with the given text, ignoring case,
 * and returns it as a stream, byte array or string. The byte and string readers both go through
 * GetStream, so a missing or ambiguous name throws before anything is read.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PellaVia.Portable.EmbeddedResources {
	public class EmbeddedResourceHelper {
		public static Stream GetStream(Assembly assembly, string resource) {
			// Suffix matching means "data.xml" matches both "App.data.xml" and "App.old.data.xml",
			// which raises the multiple-match exception below.
			string[] matchingResourceNames = assembly.GetManifestResourceNames()
				.Where(x => x.EndsWith(resource, StringComparison.CurrentCultureIgnoreCase)).ToArray();
			if (!matchingResourceNames.Any()) {
				throw new Exception($"Resource ending with {resource} not found.");
			}

			if (matchingResourceNames.Count() > 1) {
				throw new Exception($"Multiple resources ending with {resource} found: {Environment.NewLine}{string.Join(Environment.NewLine, matchingResourceNames)}");
			}
			return assembly.GetManifestResourceStream(matchingResourceNames.Single());
		}

		public static byte[] GetBytes(Assembly assembly, string resource) {
			using (Stream stream = GetStream(assembly, resource))
			using (MemoryStream ms = new MemoryStream()) {
				stream.CopyTo(ms);
				return ms.ToArray();
			}
		}

		public static string GetString(Assembly assembly, string resource) {
			Stream stream = GetStream(assembly, resource);
			// Disposing the reader also closes the resource stream.
			using (StreamReader reader = new StreamReader(stream)) {
				return reader.ReadToEnd();
			}
		}
	}
}
