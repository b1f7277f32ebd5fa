// Stand-in for the Unity engine's Shader: a named placeholder, one per name.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

		internal Shader() { }

		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			Shader shader;
			if (!s_Found.TryGetValue(name, out shader) || IsNull(shader))
				s_Found[name] = shader = new Shader { name = name };
			return shader;
		}
	}
}
