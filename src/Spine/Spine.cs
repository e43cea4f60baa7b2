/*
 * Declares blend modes, texture wrap modes, and an interface for loading and unloading textures.
 */
using System;

namespace Spine {
	public enum BlendMode { normal, additive, multiply, screen }
	public enum TextureWrap { MirroredRepeat, ClampToEdge, Repeat }
	public interface TextureLoader {
		void Load (AtlasPage page, String path);
		void Unload (Object texture);
	}
}
